/*
 * Converts English text to a hyphen-separated phoneme string with ordered letter-to-sound rules,
 * then plays one AudioClip per phoneme from a coroutine on the attached AudioSource. Speak
 * uppercases the text and passes it to phEncode, which walks the padded string with translate;
 * translate tries the current letter's rules through matchRule and reports how many characters it
 * consumed. SpeakPh splits the result on hyphens and starts the speech coroutine, which raises
 * per-phoneme, glitch and end events as it goes. The static global events tie every enabled
 * instance together: a global start makes each receiver stop its own speech, adopt the speaker's
 * priority and mark itself speaking, and a global end clears the speaking flag on all of them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Needs an AudioSource on the same GameObject, fetched in Awake, and a filled phoneme table; Speak
/// and SpeakPh rely on Awake having run first.
/// </summary>
public class RobotTTS : MonoBehaviour {

    #region Delegates and events
    /// <summary>
    /// Signature for start events: p is the priority SpeakPh has just stored, and text is the
    /// readable text handed to SpeakPh, which is the original mixed-case string when the call comes
    /// through Speak.
    /// </summary>
    public delegate void SpeakStart(int p, string text);
    /// <summary>
    /// Static, so one invocation list is shared by every instance; each enabled RobotTTS subscribes
    /// to it in OnEnable, and that is how starting speech on one instance silences the others.
    /// </summary>
    public static event SpeakStart onGlobalSpeakStart;
    /// <summary>
    /// Raised only for this instance, right after the global start event and with the same
    /// arguments.
    /// </summary>
    public event SpeakStart onSpeakStart;

    /// <summary>
    /// Receives each phoneme id as its clip starts, an empty string for each step with no clip, and
    /// one more empty string when the whole utterance finishes.
    /// </summary>
    public delegate void SpeakHandler(string phoneme);
    /// <summary>
    /// Static counterpart of onSpeak, raised immediately after it for the same phoneme.
    /// </summary>
    public static event SpeakHandler onGlobalSpeak;
    public event SpeakHandler onSpeak;

    /// <summary>
    /// End events fire when the coroutine runs to the end, or when a global start interrupts a
    /// speaking instance; SpeakPh cutting off this instance's own speech does not raise them.
    /// </summary>
    public delegate void SpeakEnd();
    /// <summary>
    /// Every enabled instance subscribes, so raising this clears the speaking flag on all of them,
    /// not only on the instance that stopped.
    /// </summary>
    public static event SpeakEnd onGlobalSpeakEnd;
    public event SpeakEnd onSpeakEnd;

    /// <summary>
    /// Glitch events fire once for each repeated play of a phoneme after the first repeat, while a
    /// glitch is running in speech.
    /// </summary>
    public delegate void GlitchHandler();
    public event GlitchHandler onGlitch;
    public static event GlitchHandler onGlobalGlitch;
    #endregion

    #region Private references
    /// <summary>
    /// Every clip, pitch and pan change goes through this one source, so an instance sounds one
    /// phoneme at a time and each Play replaces the previous clip.
    /// </summary>
    private AudioSource audioSrc;

    /// <summary>
    /// Built in Awake from the inspector array; keys are the exact phoneme ids the encoder emits,
    /// such as "ah" or "k". An id missing from the table is handled as a 0.1 s silent step rather
    /// than an error.
    /// </summary>
    private Dictionary<string, AudioClip> phLookup;
    #endregion

    #region Inspector assignables
    /// <summary>
    /// Inspector row pairing an id, compared exactly against each piece of the split phoneme
    /// string, with the clip played for it.
    /// </summary>
    [System.Serializable]
    public class Phoneme {
        public string id;
        public AudioClip clip;
    }

    /// <summary>
    /// Copied into phLookup in Awake; a repeated id makes Dictionary.Add throw, as does a null id,
    /// so each row needs a distinct, set id.
    /// </summary>
    [SerializeField]
    private Phoneme[] phoneme;
    #endregion

    #region Public properties and private backers
    /// <summary>
    /// Handle of this instance's speech coroutine, used to stop it when interrupted. The coroutine
    /// sets it to null itself only when it runs to the end; stopping it leaves the last handle in
    /// place.
    /// </summary>
    private Coroutine crSpeech;

    /// <summary>
    /// Starts from the inspector value, then is overwritten by each accepted SpeakPh call and by
    /// every global start event, so once any speech starts all enabled instances hold the same
    /// value.
    /// </summary>
    [SerializeField]
    private int priority;
    /// <summary>
    /// Read when raising the start events, so listeners receive the value just stored.
    /// </summary>
    public int Priority { get { return priority; } }
    /// <summary>
    /// Set true only by the global start handler; cleared by the global end handler or by SpeakPh
    /// before it restarts. A disabled instance receives neither event, so its flag keeps whatever
    /// value it had.
    /// </summary>
    private bool speaking = false;
    #endregion

    /// <summary>
    /// Runs before OnEnable, so the lookup and source exist before any event can reach this
    /// instance.
    /// </summary>
    void Awake() {
        //Set references
        audioSrc = GetComponent<AudioSource>();

        //Set up phoneme lookup
        phLookup = new Dictionary<string, AudioClip>();
        // Ids are added in array order; the first duplicate stops the loop with an exception,
        // leaving later rows out of the table.
        for (int i = 0; i < phoneme.Length; i++) {
            phLookup.Add(phoneme[i].id, phoneme[i].clip);
        }
    }

    /// <summary>
    /// Subscribing on enable and removing on disable keeps the static events from calling disabled
    /// or destroyed instances, which a static event would otherwise keep referencing.
    /// </summary>
    void OnEnable() {
        onGlobalSpeakStart += RobotTTS_onGlobalSpeakStart;
        onGlobalSpeakEnd += RobotTTS_onGlobalSpeakStop;
    }

    void OnDisable() {
        onGlobalSpeakStart -= RobotTTS_onGlobalSpeakStart;
        onGlobalSpeakEnd -= RobotTTS_onGlobalSpeakStop;
    }


    #region Event receivers
    /// <summary>
    /// Interrupt any speech currently happening, ceding to whoever just started speaking
    /// </summary>
    /// <param name="p">The priority that the other RobotTTS has.</param>
    /// <param name="s">The string being spoken.</param>
    void RobotTTS_onGlobalSpeakStart(int p, string s) {
        // Only an instance holding a coroutine handle stops anything: it halts the coroutine and
        // the clip, then raises both end events, whose global form clears speaking on every
        // enabled instance. The instance that just started speech reaches this with speaking
        // false, because SpeakPh clears it first, so it never stops its own new coroutine.
        if (speaking && crSpeech != null) {
            StopCoroutine(crSpeech);
            audioSrc.Stop();
            if (onGlobalSpeakEnd != null) {
                onGlobalSpeakEnd();
            }
            if (onSpeakEnd != null) {
                onSpeakEnd();
            }
        }
        // Every receiver, speaking or not, adopts the caller's priority and marks itself speaking.
        // A later SpeakPh with p above that priority on any instance is then refused until a
        // global end event arrives.
        speaking = true;
        priority = p;
    }

    /// <summary>
    /// Called when speech has ended.
    /// </summary>
    void RobotTTS_onGlobalSpeakStop() {
        // Runs on every enabled instance whenever any of them finishes or is interrupted, so
        // afterwards none of them refuses new speech on priority grounds.
        speaking = false;
    }
    #endregion


    private string phEncode(string s) {
        s = " " + s + " "; // Beginning and trailing padding required for accurate use of anchors
        string result = "";
        int index = 0;
        // translate returns at least 1 on every path, so the loop always advances and ends; a rule
        // covering several letters skips all of them in one step.
        while (index < s.Length) {
            index += translate(s, index, ref result);
        }
        return result;
    }

    /// <summary>
    /// Appends the phonemes for the text at index to result and returns how many characters they
    /// covered. Rules for a letter are tried top to bottom and the first match wins, so a specific
    /// rule must sit above a more general one for the same letters or it is never reached.
    /// </summary>
    private int translate(string s, int index, ref string result) {
        // These fragments are spliced into regexes as context. vowels matches one or more vowels,
        // consonants any run of consonants including none, frontVowel a front vowel that softens C
        // and G, and suffix a common word ending.
        string vowels = "(A|E|I|O|U|Y)+";
        string frontVowel = "(E|I|Y)";
        string consonants = "(B|C|D|F|G|H|J|K|L|M|N|P|Q|R|S|T|V|W|X|Z)*";
        // consonant is exactly one consonant letter; voiced, sibilant and coronal are further
        // letter groups used as context, the last two also containing two-letter spellings such as
        // CH and SH.
        string consonant = "(B|C|D|F|G|H|J|K|L|M|N|P|Q|R|S|T|V|W|X|Z)";
        string voiced = "(B|V|D|G|J|L|M|N|R|W|Z)";
        string suffix = "(ER|E|ES|ED|ING|ELY)";
        string sibilant = "(S|C|G|Z|X|J|CH|SH)";
        string coronal = "(T|S|R|D|L|Z|N|J|TH|CH|SH)";
        // Dispatches on the single character at index; the last block in each letter case is its
        // default sound, which consumes just that one character.
        switch (s.Substring(index, 1)) {
            case "A":
                int res = 0;
                //RULES
                if (res == 0) res = matchRule(ref result, s, index, "", "A", "\\s", "uh-"); //A
                // Example: in " ARE " the first rule fails because A is not followed by
                // whitespace, then this one sees a space before and after ARE, appends "ah-r-" and
                // consumes three characters.
                if (res == 0) res = matchRule(ref result, s, index, "\\s", "ARE", "\\s", "ah-r-"); //ARE
                if (res == 0) res = matchRule(ref result, s, index, "\\s", "AR", "O", "uh-r-");
                if (res == 0) res = matchRule(ref result, s, index, "", "AR", vowels, "eh-r-");
                if (res == 0) res = matchRule(ref result, s, index, "\\s" + consonant, "AS", vowels, "ay-s-");
                if (res == 0) res = matchRule(ref result, s, index, "", "A", "WA", "uh-");
                if (res == 0) res = matchRule(ref result, s, index, "", "AW", "", "aw-");
                if (res == 0) res = matchRule(ref result, s, index, "\\s" + consonants, "ANY", "", "eh-n-ee-");
                if (res == 0) res = matchRule(ref result, s, index, "", "A", consonant + frontVowel + vowels, "ay-");
                if (res == 0) res = matchRule(ref result, s, index, vowels + consonants, "ALLY", "", "uh-l-ee-");
                if (res == 0) res = matchRule(ref result, s, index, "\\s", "AL", vowels, "uh-l-");
                if (res == 0) res = matchRule(ref result, s, index, "", "AGAIN", "", "uh-g-eh-n-");
                if (res == 0) res = matchRule(ref result, s, index, vowels + consonants, "AG", "E", "ih-j-");
                if (res == 0) res = matchRule(ref result, s, index, "", "A", consonant + frontVowel + consonants + vowels, "ae-");
                // Example: in " GATE " the earlier rules fail at A, then this one finds a word
                // start with only G before it and T followed by E after it, giving "ay-"; the E
                // then goes silent under the first E rule, so GATE becomes "-g-ay-t--".
                if (res == 0) res = matchRule(ref result, s, index, "\\s" + consonants, "A", consonant + frontVowel, "ay-");
                if (res == 0) res = matchRule(ref result, s, index, "\\s", "ARR", "", "uh-r-");
                if (res == 0) res = matchRule(ref result, s, index, "", "ARR", "", "ae-r-");
                if (res == 0) res = matchRule(ref result, s, index, "\\s" + consonants, "AR", "", "ah-r-");
                if (res == 0) res = matchRule(ref result, s, index, "", "AR", "\\s", "eh-r");
                if (res == 0) res = matchRule(ref result, s, index, "", "AR", "", "ah-r");
                if (res == 0) res = matchRule(ref result, s, index, "", "AIR", "", "eh-r-");
                if (res == 0) res = matchRule(ref result, s, index, "", "AI", "", "ay-");
                if (res == 0) res = matchRule(ref result, s, index, "", "AY", "", "ay-");
                if (res == 0) res = matchRule(ref result, s, index, "", "AU", "", "aw-");
                if (res == 0) res = matchRule(ref result, s, index, vowels + consonants, "AL", "\\s", "uh-l-");
                if (res == 0) res = matchRule(ref result, s, index, vowels + consonants, "ALS", "\\s", "uh-l-z-");
                if (res == 0) res = matchRule(ref result, s, index, "", "ALK", "", "aw-k-");
                if (res == 0) res = matchRule(ref result, s, index, "", "AL", consonant, "aw-l-");
                if (res == 0) res = matchRule(ref result, s, index, "\\s" + consonants, "ABLE", "", "ay-b-uh-l-");
                if (res == 0) res = matchRule(ref result, s, index, "", "ABLE", "", "uh-b-uh-l-");
                if (res == 0) res = matchRule(ref result, s, index, "", "ANG", frontVowel, "ay-n-j-");
                if (res == 0) res = matchRule(ref result, s, index, "\\sC", "ATHE", "\\s", "ae-th-ee-");
                // Default A. Example: " CAT " passes through every A rule unmatched because A is
                // followed by T and a space, so it gets "ae-", giving "-k-ae-t--".
                if (res == 0) {
                    result += "ae-";
                    res = 1;
                }
                return res;
            // B is plain b- apart from a few listed word starts; BE and BUS rules apply only right
            // after whitespace.
            case "B":
                res = 0;
                //RULES
                if (res == 0) res = matchRule(ref result, s, index, "\\s", "BE", consonant + vowels, "b-ih-");
                if (res == 0) res = matchRule(ref result, s, index, "", "BEING", "", "b-ee-ih-n-g-");
                if (res == 0) res = matchRule(ref result, s, index, "\\s", "BOTH", "\\s", "b-oh-th-");
                if (res == 0) res = matchRule(ref result, s, index, "\\s", "BUS", vowels, "b-ih-z-");
                if (res == 0) res = matchRule(ref result, s, index, "", "BUIL", "", "b-ih-l-");
                // The first B of a doubled BB is consumed silently and the second gets the
                // default, so BB yields a single b-; D, F, R, S and T use the same pattern.
                if (res == 0) res = matchRule(ref result, s, index, "", "B", "B", "");
                if (res == 0) {
                    result += "b-";
                    res = 1;
                }
                return res;
            case "C":
                res = 0;
                //RULES
                if (res == 0) res = matchRule(ref result, s, index, "\\s", "CH", consonant, "k-");
                // A preRule ending in a literal letter checks the character just before CH, so
                // only an E directly in front satisfies it.
                if (res == 0) res = matchRule(ref result, s, index, consonant + "E", "CH", "", "k-");
                if (res == 0) res = matchRule(ref result, s, index, "", "CH", "", "ch-");
                if (res == 0) res = matchRule(ref result, s, index, "\\s", "CI", vowels, "s-ah-ee-");
                if (res == 0) res = matchRule(ref result, s, index, "", "CI", "A", "sh-");
                if (res == 0) res = matchRule(ref result, s, index, "", "CI", "O", "sh-");
                if (res == 0) res = matchRule(ref result, s, index, "", "CI", "EN", "sh-");
                if (res == 0) res = matchRule(ref result, s, index, "", "C", frontVowel, "s-");
                if (res == 0) res = matchRule(ref result, s, index, "", "CK", "", "k-");
                if (res == 0) res = matchRule(ref result, s, index, "", "COM", suffix, "k-ah-m-");
                if (res == 0) {
                    result += "k-";
                    res = 1;
                }
                return res;
            // Final D after E is chosen by what precedes: a voiced letter before the E gives d-,
            // while a vowel then consonants before the E gives t-; DED at a word end keeps both d
            // sounds.
            case "D":
                res = 0;
                //RULES
                if (res == 0) res = matchRule(ref result, s, index, vowels + consonants, "DED", "\\s", "d-ih-d-");
                // This rule only consumes the D; the E before it was already handled by the
                // silent-E rule that looks ahead for D and whitespace.
                if (res == 0) res = matchRule(ref result, s, index, voiced + "E", "D", "\\s", "d-");
                if (res == 0) res = matchRule(ref result, s, index, vowels + consonant + consonants + "E", "D", "\\s", "t-");
                if (res == 0) res = matchRule(ref result, s, index, "\\s", "DE", consonant + vowels, "d-ih-");
                if (res == 0) res = matchRule(ref result, s, index, "\\s", "DO", "\\s", "d-oo-");
                if (res == 0) res = matchRule(ref result, s, index, "\\s", "DOES", "", "d-uh-z-");
                if (res == 0) res = matchRule(ref result, s, index, "\\s", "DOING", "", "d-oo-ih-n-g");
                if (res == 0) res = matchRule(ref result, s, index, "\\s", "DOW", "", "d-ow-");
                if (res == 0) res = matchRule(ref result, s, index, "", "DU", "A", "j-oo-");
                if (res == 0) res = matchRule(ref result, s, index, "", "D", "D", "");
                if (res == 0) {
                    result += "d-";
                    res = 1;
                }
                return res;
            // E carries the most context: a final E after a vowel and consonants is silent, a word
            // made of consonants plus E reads ee-, and endings such as ES, ELY and EMENT have
            // their own sounds.
            case "E":
                res = 0;
                //RULES
                if (res == 0) res = matchRule(ref result, s, index, vowels + consonants, "E", "\\s", "");
                if (res == 0) res = matchRule(ref result, s, index, "'" + consonant + consonants, "E", "\\s", "");
                // Example: " HE " fails the rule above because no vowel comes before the E, so
                // this one gives ee-, and with H before a vowel giving h- the word becomes
                // "-h-ee--".
                if (res == 0) res = matchRule(ref result, s, index, "\\s" + consonants, "E", "\\s", "ee-");
                if (res == 0) res = matchRule(ref result, s, index, vowels, "ED", "\\s", "d-");
                if (res == 0) res = matchRule(ref result, s, index, vowels + consonants, "E", "D\\s", "");
                if (res == 0) res = matchRule(ref result, s, index, "", "EV", "ER", "eh-v-");
                if (res == 0) res = matchRule(ref result, s, index, "\\sEL", "EVEN", "", "eh-v-eh-n-");
                if (res == 0) res = matchRule(ref result, s, index, "\\sS", "EVEN", "", "eh-v-eh-n-");
                if (res == 0) res = matchRule(ref result, s, index, "", "E", consonant + suffix, "ee-");
                if (res == 0) res = matchRule(ref result, s, index, "", "E", "PH" + suffix, "ee-");
                if (res == 0) res = matchRule(ref result, s, index, "", "ERI", vowels, "ee-r-ee-");
                if (res == 0) res = matchRule(ref result, s, index, vowels + consonants, "ER", "", "eh-r-");
                if (res == 0) res = matchRule(ref result, s, index, "", "ER", vowels, "eh-r");
                if (res == 0) res = matchRule(ref result, s, index, "", "ER", "", "eh-r-");
                if (res == 0) res = matchRule(ref result, s, index, "\\s", "EVEN", "", "ee-v-eh-n-");
                if (res == 0) res = matchRule(ref result, s, index, vowels + consonants, "E", "W", "");
                if (res == 0) res = matchRule(ref result, s, index, coronal, "EW", "", "oo-");
                if (res == 0) res = matchRule(ref result, s, index, "", "EW", "", "y-oo-");
                if (res == 0) res = matchRule(ref result, s, index, "", "E", "O", "ee-");
                // ES after a sibilant at a word end is spoken as its own syllable ih-z-; other
                // final ES falls to the silent-E rule below and the S is handled by the S rules.
                if (res == 0) res = matchRule(ref result, s, index, vowels + consonants + sibilant, "ES", "\\s", "ih-z-");
                if (res == 0) res = matchRule(ref result, s, index, vowels + consonants, "E", "S\\s", "");
                if (res == 0) res = matchRule(ref result, s, index, vowels + consonants, "ELY", "", "l-ee-");
                if (res == 0) res = matchRule(ref result, s, index, vowels + consonants, "EMENT", "", "m-eh-n-t-");
                if (res == 0) res = matchRule(ref result, s, index, "", "EFUL", "", "f-u-l-");
                if (res == 0) res = matchRule(ref result, s, index, "", "EE", "", "ee-");
                if (res == 0) res = matchRule(ref result, s, index, "", "EARN", "", "eh-r-n-");
                if (res == 0) res = matchRule(ref result, s, index, "\\s", "EAR", consonant, "eh-r-");
                if (res == 0) res = matchRule(ref result, s, index, "", "EAD", "", "eh-d-");
                if (res == 0) res = matchRule(ref result, s, index, vowels + consonants, "EA", "\\s", "ee-uh-");
                if (res == 0) res = matchRule(ref result, s, index, "", "EA", "SU", "eh-");
                if (res == 0) res = matchRule(ref result, s, index, "", "EA", "", "ee-");
                if (res == 0) res = matchRule(ref result, s, index, "", "EIGH", "", "ay-");
                if (res == 0) res = matchRule(ref result, s, index, "", "EI", "", "ee-");
                if (res == 0) res = matchRule(ref result, s, index, "\\s", "EYE", "", "i");
                if (res == 0) res = matchRule(ref result, s, index, "", "EY", "", "ee-");
                if (res == 0) res = matchRule(ref result, s, index, "", "EU", "", "y-oo-");
                if (res == 0) {
                    result += "eh-";
                    res = 1;
                }
                return res;
            // F is f- except that the first F of FF is silent; FUL maps the whole ending at once.
            case "F":
                res = 0;
                //RULES
                if (res == 0) res = matchRule(ref result, s, index, "", "FUL", "", "f-u-l-");
                if (res == 0) res = matchRule(ref result, s, index, "", "F", "F", "");
                if (res == 0) {
                    result += "f-";
                    res = 1;
                }
                return res;
            case "G":
                res = 0;
                //RULES
                if (res == 0) res = matchRule(ref result, s, index, "", "GIV", "", "g-ih-v-");
                if (res == 0) res = matchRule(ref result, s, index, "\\s", "G", "I" + consonant, "g-");
                if (res == 0) res = matchRule(ref result, s, index, "", "GE", "T", "g-eh-");
                if (res == 0) res = matchRule(ref result, s, index, "SU", "GGES", "", "g-j-eh-s-");
                if (res == 0) res = matchRule(ref result, s, index, "", "GG", "", "g-");
                if (res == 0) res = matchRule(ref result, s, index, "\\sB" + vowels, "G", "", "g-");
                if (res == 0) res = matchRule(ref result, s, index, "", "G", frontVowel, "j-");
                if (res == 0) res = matchRule(ref result, s, index, "", "GREAT", "", "g-r-ay-t-");
                if (res == 0) res = matchRule(ref result, s, index, vowels, "GH", "", "");
                if (res == 0) {
                    result += "g-";
                    res = 1;
                }
                return res;
            // H rules cover whole words first; HOUR at a word start drops the h-, and every other
            // H reads h-, with or without a following vowel.
            case "H":
                res = 0;
                //RULES
                if (res == 0) res = matchRule(ref result, s, index, "\\s", "HAV", "", "h-ae-v-");
                if (res == 0) res = matchRule(ref result, s, index, "\\s", "HERE", "", "h-ee-r-");
                if (res == 0) res = matchRule(ref result, s, index, "\\s", "HOUR", "", "ow-eh-r");
                if (res == 0) res = matchRule(ref result, s, index, "", "HOW", "", "h-ow-");
                if (res == 0) res = matchRule(ref result, s, index, "", "H", vowels, "h-");
                if (res == 0) {
                    result += "h-";
                    res = 1;
                }
                return res;
            case "I":
                res = 0;
                //RULES
                if (res == 0) res = matchRule(ref result, s, index, "\\s", "IN", "", "ih-n-");
                if (res == 0) res = matchRule(ref result, s, index, "\\s", "I'M", "\\s", "ah-ee-m-");
                if (res == 0) res = matchRule(ref result, s, index, "", "ISH", "", "ih-sh-");
                if (res == 0) res = matchRule(ref result, s, index, "\\s", "I", "\\s", "ah-ee-");
                if (res == 0) res = matchRule(ref result, s, index, "", "IN", "D", "ah-ee-n-");
                if (res == 0) res = matchRule(ref result, s, index, "", "IER", "", "ee-r-");
                if (res == 0) res = matchRule(ref result, s, index, vowels + consonants + "R", "IED", "", "");
                if (res == 0) res = matchRule(ref result, s, index, "", "IED", "\\s", "ah-ee-d-");
                if (res == 0) res = matchRule(ref result, s, index, "", "IEN", "", "ee-eh-n-");
                if (res == 0) res = matchRule(ref result, s, index, "", "IE", "T", "ah-ee-eh-");
                if (res == 0) res = matchRule(ref result, s, index, "\\s" + consonants, "I", suffix, "ah-ee-");
                if (res == 0) res = matchRule(ref result, s, index, "", "I", suffix, "ee-");
                if (res == 0) res = matchRule(ref result, s, index, "", "IE", "", "ee-");
                if (res == 0) res = matchRule(ref result, s, index, "N", "INE", "", "ah-ee-n-");
                if (res == 0) res = matchRule(ref result, s, index, "T", "IME", "", "ah-ee-m-");
                if (res == 0) res = matchRule(ref result, s, index, "", "I", consonant + frontVowel + consonants + vowels, "ih-");
                if (res == 0) res = matchRule(ref result, s, index, "", "IR", vowels, "ah-ee-r-");
                if (res == 0) res = matchRule(ref result, s, index, "", "IS", suffix, "ah-ee-s-");
                if (res == 0) res = matchRule(ref result, s, index, "", "IX", suffix, "ih-k-s-");
                if (res == 0) res = matchRule(ref result, s, index, "", "IZ", suffix, "ah-ee-z-");
                if (res == 0) res = matchRule(ref result, s, index, "", "I", "D" + suffix, "ah-ee-");
                if (res == 0) res = matchRule(ref result, s, index, frontVowel + consonant, "I", consonant + frontVowel, "ih-");
                if (res == 0) res = matchRule(ref result, s, index, "", "I", "T" + suffix, "ah-ee-");
                if (res == 0) res = matchRule(ref result, s, index, vowels + consonant + consonants, "I", consonant + consonant, "ih-");
                if (res == 0) res = matchRule(ref result, s, index, "", "I", consonant + frontVowel, "ah-ee-");
                if (res == 0) res = matchRule(ref result, s, index, "", "IR", "", "eh-r-");
                if (res == 0) res = matchRule(ref result, s, index, "", "IGH", "", "ah-ee-");
                if (res == 0) res = matchRule(ref result, s, index, "", "ILD", "", "ah-ee-l-d-");
                if (res == 0) res = matchRule(ref result, s, index, "", "IGN", "", "ah-ee-n-");
                if (res == 0) res = matchRule(ref result, s, index, "", "IGN", consonant, "ah-ee-n-");
                if (res == 0) res = matchRule(ref result, s, index, "", "IGN", suffix, "ah-ee-n-");
                if (res == 0) res = matchRule(ref result, s, index, "", "IQUE", "", "ee-k-");
                if (res == 0) {
                    result += "ih-";
                    res = 1;
                }
                return res;
            // J has no rules and always gives j-.
            case "J":
                res = 0;
                //RULES
                if (res == 0) {
                    result += "j-";
                    res = 1;
                }
                return res;
            // K has one rule: directly before N it is consumed silently. Example: " KNOW " drops
            // K, N gets n-, and OW gives oh- covering both letters, for "-n-oh--".
            case "K":
                res = 0;
                //RULES
                if (res == 0) res = matchRule(ref result, s, index, "", "K", "N", "");
                if (res == 0) {
                    result += "k-";
                    res = 1;
                }
                return res;
            // The L before another L is spoken and the second one, matched with preRule L, is
            // silent; M, N and P follow the same pattern.
            case "L":
                res = 0;
                //RULES
                if (res == 0) res = matchRule(ref result, s, index, "", "LO", "C" + vowels, "l-oh");
                if (res == 0) res = matchRule(ref result, s, index, "L", "L", "", "");
                if (res == 0) res = matchRule(ref result, s, index, vowels + consonant + consonants, "L", suffix, "uh-l-");
                if (res == 0) res = matchRule(ref result, s, index, "", "LEAD", "", "l-ee-d-");
                if (res == 0) {
                    result += "l-";
                    res = 1;
                }
                return res;
            case "M":
                res = 0;
                //RULES
                if (res == 0) res = matchRule(ref result, s, index, "", "MOV", "", "m-oo-v-");
                if (res == 0) res = matchRule(ref result, s, index, "M", "M", "", "");
                if (res == 0) {
                    result += "m-";
                    res = 1;
                }
                return res;
            // NG is spoken n-g- in most places, but after E and before a front vowel it becomes
            // n-j-.
            case "N":
                res = 0;
                //RULES
                if (res == 0) res = matchRule(ref result, s, index, "E", "NG", frontVowel, "n-j-");
                if (res == 0) res = matchRule(ref result, s, index, "", "NG", "R", "n-g-");
                if (res == 0) res = matchRule(ref result, s, index, "", "NG", vowels, "n-g-");
                if (res == 0) res = matchRule(ref result, s, index, "", "NGL", suffix, "n-g-uh-l-");
                if (res == 0) res = matchRule(ref result, s, index, "", "NG", "", "n-g-");
                if (res == 0) res = matchRule(ref result, s, index, "", "NK", "", "n-k-");
                if (res == 0) res = matchRule(ref result, s, index, "\\s", "NOW", "\\s", "n-ow-");
                if (res == 0) res = matchRule(ref result, s, index, "N", "N", "", "");
                if (res == 0) {
                    result += "n-";
                    res = 1;
                }
                return res;
            // O rules mostly map whole spellings such as OUGH, OUR, OO and OI before falling back
            // to ah-; order matters because OUGHT must be tried before OUGH and OUR after its
            // word-start form.
            case "O":
                res = 0;
                //RULES
                if (res == 0) res = matchRule(ref result, s, index, "", "OF", "\\s", "uh-v-");
                if (res == 0) res = matchRule(ref result, s, index, "", "OROUGH", "", "eh-r-oh-");
                if (res == 0) res = matchRule(ref result, s, index, "\\sF", "OR", "TY", "oh-r-");
                if (res == 0) res = matchRule(ref result, s, index, vowels + consonants, "OR", "\\s", "eh-r-");
                if (res == 0) res = matchRule(ref result, s, index, vowels + consonants, "ORS", "\\s", "eh-r-z-");
                if (res == 0) res = matchRule(ref result, s, index, "", "OR", "", "aw-r-");
                if (res == 0) res = matchRule(ref result, s, index, "\\s", "ONE", "", "w-uh-n-");
                if (res == 0) res = matchRule(ref result, s, index, "", "OW", "EL", "ow-");
                if (res == 0) res = matchRule(ref result, s, index, "", "OW", "", "oh-");
                if (res == 0) res = matchRule(ref result, s, index, "\\s", "OVER", "", "oh-v-eh-r-");
                if (res == 0) res = matchRule(ref result, s, index, "", "OV", "", "uh-v-");
                if (res == 0) res = matchRule(ref result, s, index, "", "O", consonant + suffix, "oh-");
                if (res == 0) res = matchRule(ref result, s, index, "", "O", consonant + "EN", "oh-");
                if (res == 0) res = matchRule(ref result, s, index, "", "O", consonant + "I" + vowels, "oh-");
                if (res == 0) res = matchRule(ref result, s, index, "", "OL", "D", "oh-l-");
                if (res == 0) res = matchRule(ref result, s, index, "", "OUGHT", "", "ah-t-");
                if (res == 0) res = matchRule(ref result, s, index, "", "OUGH", "", "uh-f-");
                if (res == 0) res = matchRule(ref result, s, index, "\\s", "OU", consonant + "L", "uh-");
                if (res == 0) res = matchRule(ref result, s, index, "\\s", "OU", "", "ow-");
                if (res == 0) res = matchRule(ref result, s, index, "H", "OU", "S" + vowels, "ow-");
                if (res == 0) res = matchRule(ref result, s, index, "", "OUS", "", "uh-s-");
                if (res == 0) res = matchRule(ref result, s, index, "\\sF", "OUR", "", "oh-r-");
                if (res == 0) res = matchRule(ref result, s, index, "", "OUR", "", "aw-r-");
                if (res == 0) res = matchRule(ref result, s, index, "", "OUD", "", "u-d-");
                if (res == 0) res = matchRule(ref result, s, index, "", "OUP", "", "oo-p-");
                if (res == 0) res = matchRule(ref result, s, index, "", "OU", "", "ow-");
                if (res == 0) res = matchRule(ref result, s, index, "", "OY", "", "aw-ee-");
                if (res == 0) res = matchRule(ref result, s, index, "", "OING", "", "oh-ih-n-g-");
                if (res == 0) res = matchRule(ref result, s, index, "", "OI", "", "aw-ee-");
                if (res == 0) res = matchRule(ref result, s, index, "", "OOR", "", "oh-r-");
                if (res == 0) res = matchRule(ref result, s, index, "", "OOK", "", "u-k-");
                if (res == 0) res = matchRule(ref result, s, index, "", "OOD", "", "u-d-");
                if (res == 0) res = matchRule(ref result, s, index, "", "OO", "", "oo-");
                if (res == 0) res = matchRule(ref result, s, index, "", "O", "E", "oh-");
                if (res == 0) res = matchRule(ref result, s, index, "", "O", "\\s", "oh-");
                if (res == 0) res = matchRule(ref result, s, index, "", "OA", "\\s", "oh-");
                if (res == 0) res = matchRule(ref result, s, index, "\\s", "ONLY", "", "oh-n-l-ee-");
                if (res == 0) res = matchRule(ref result, s, index, "\\s", "ONCE", "", "w-uh-n-s-");
                if (res == 0) res = matchRule(ref result, s, index, "", "ON'T", "\\s", "oh-n-t-");
                if (res == 0) res = matchRule(ref result, s, index, "C", "O", "N", "ah-");
                if (res == 0) res = matchRule(ref result, s, index, "", "O", "NG", "ah-");
                if (res == 0) res = matchRule(ref result, s, index, consonant + consonants, "O", "N", "uh-");
                if (res == 0) res = matchRule(ref result, s, index, "I", "ON", "", "uh-n-");
                if (res == 0) res = matchRule(ref result, s, index, vowels + consonants, "ON", "\\s", "uh-n-");
                if (res == 0) res = matchRule(ref result, s, index, vowels + consonant, "ON", "", "uh-n-");
                if (res == 0) res = matchRule(ref result, s, index, "", "O", "ST", "oh-");
                if (res == 0) res = matchRule(ref result, s, index, "", "OF", consonant, "aw-f-");
                if (res == 0) res = matchRule(ref result, s, index, "", "OTHER", "", "uh-th-eh-r-");
                if (res == 0) res = matchRule(ref result, s, index, "", "OSS", "\\s", "aw-s-");
                if (res == 0) res = matchRule(ref result, s, index, vowels + consonant + consonants, "OM", "\\s", "uh-m-");
                if (res == 0) {
                    result += "ah-";
                    res = 1;
                }
                return res;
            // PH reads as f- and is consumed as two characters, so the H is never seen on its own.
            case "P":
                res = 0;
                //RULES
                if (res == 0) res = matchRule(ref result, s, index, "", "PH", "", "f-");
                if (res == 0) res = matchRule(ref result, s, index, "", "PEOP", "", "p-ee-p-");
                if (res == 0) res = matchRule(ref result, s, index, "", "POW", "", "p-ow-");
                if (res == 0) res = matchRule(ref result, s, index, "", "PUT", "\\s", "p-u-t-");
                if (res == 0) res = matchRule(ref result, s, index, "P", "P", "", "");
                if (res == 0) {
                    result += "p-";
                    res = 1;
                }
                return res;
            // QU gives k-w- and consumes both letters; QUAR above it gives k-w-aw-r- for the
            // longer spelling.
            case "Q":
                res = 0;
                //RULES
                if (res == 0) res = matchRule(ref result, s, index, "", "QUAR", "", "k-w-aw-r-");
                if (res == 0) res = matchRule(ref result, s, index, "", "QU", "", "k-w-");
                if (res == 0) {
                    result += "k-";
                    res = 1;
                }
                return res;
            // R at a word start before a consonant and vowel reads RE as r-ee-; the first of a
            // doubled R is silent.
            case "R":
                res = 0;
                //RULES
                if (res == 0) res = matchRule(ref result, s, index, "\\s", "RE", consonant + vowels, "r-ee-");
                if (res == 0) res = matchRule(ref result, s, index, "", "R", "R", "");
                if (res == 0) {
                    result += "r-";
                    res = 1;
                }
                return res;
            // S between vowels becomes z-, and a final S picks z- or s- from the letters before
            // it: after a voiced letter, or after voiced letter plus E, it is z-; after U it is
            // s-.
            case "S":
                res = 0;
                //RULES
                if (res == 0) res = matchRule(ref result, s, index, "", "SH", "", "sh-");
                if (res == 0) res = matchRule(ref result, s, index, vowels, "SION", "", "zh-uh-n-");
                if (res == 0) res = matchRule(ref result, s, index, "", "SOME", "", "s-ah-m-");
                if (res == 0) res = matchRule(ref result, s, index, vowels, "SUR", vowels, "zh-eh-r-");
                if (res == 0) res = matchRule(ref result, s, index, "", "SUR", vowels, "sh-eh-r-");
                if (res == 0) res = matchRule(ref result, s, index, vowels, "SU", vowels, "zh-oo-");
                if (res == 0) res = matchRule(ref result, s, index, vowels, "SSU", vowels, "sh-oo-");
                if (res == 0) res = matchRule(ref result, s, index, vowels, "SED", "\\s", "z-d-");
                if (res == 0) res = matchRule(ref result, s, index, vowels, "S", vowels, "z-");
                if (res == 0) res = matchRule(ref result, s, index, "", "SAID", "", "s-eh-d-");
                if (res == 0) res = matchRule(ref result, s, index, consonant, "SION", "", "sh-uh-n-");
                // Placed after the SION and vowel rules, so SS in those spellings is decided by
                // them before this silent first-S rule can apply.
                if (res == 0) res = matchRule(ref result, s, index, "", "S", "S", "");
                if (res == 0) res = matchRule(ref result, s, index, voiced, "S", "\\s", "z-");
                if (res == 0) res = matchRule(ref result, s, index, vowels + consonants + voiced + "E", "S", "\\s", "z-");
                if (res == 0) res = matchRule(ref result, s, index, vowels + consonants + vowels + vowels, "S", "\\s", "z-");
                if (res == 0) res = matchRule(ref result, s, index, vowels + consonant + consonants + vowels, "S", "\\s", "s-");
                if (res == 0) res = matchRule(ref result, s, index, "U", "S", "\\s", "s-");
                if (res == 0) res = matchRule(ref result, s, index, "\\s" + consonants + vowels, "S", "\\s", "z-");
                if (res == 0) res = matchRule(ref result, s, index, "\\s", "SCH", "", "s-k-");
                // S directly before C and a front vowel is consumed silently, leaving the C to
                // give s- on its own.
                if (res == 0) res = matchRule(ref result, s, index, "", "S", "C" + frontVowel, "");
                if (res == 0) res = matchRule(ref result, s, index, vowels, "SM", "", "z-m-");
                if (res == 0) res = matchRule(ref result, s, index, vowels, "SN", "\\s", "z-un-n-");
                if (res == 0) {
                    result += "s-";
                    res = 1;
                }
                return res;
            // T rules open with whole function words, many bounded by whitespace on both sides,
            // then TH as th-, then TI and TU spellings for sh- and ch- before the plain t-
            // default.
            case "T":
                res = 0;
                //RULES
                if (res == 0) res = matchRule(ref result, s, index, "\\s", "THE", "\\s", "th-uh-");
                if (res == 0) res = matchRule(ref result, s, index, "", "TO", "\\s", "t-oo-");
                if (res == 0) res = matchRule(ref result, s, index, "", "THAT", "", "th-ae-t-");
                if (res == 0) res = matchRule(ref result, s, index, "\\s", "THIS", "\\s", "th-ih-s-");
                if (res == 0) res = matchRule(ref result, s, index, "\\s", "THEY", "", "th-ay-");
                if (res == 0) res = matchRule(ref result, s, index, "\\s", "THERE", "", "th-eh-r-");
                if (res == 0) res = matchRule(ref result, s, index, "", "THER", "", "th-eh-r-");
                if (res == 0) res = matchRule(ref result, s, index, "", "THEIR", "", "th-eh-r-");
                if (res == 0) res = matchRule(ref result, s, index, "\\s", "THAN", "\\s", "th-ae-n-");
                if (res == 0) res = matchRule(ref result, s, index, "\\s", "THEM", "\\s", "th-eh-m-");
                if (res == 0) res = matchRule(ref result, s, index, "", "THESE", "\\s", "th-ee-z-");
                if (res == 0) res = matchRule(ref result, s, index, "\\s", "THEN", "", "th-eh-n-");
                if (res == 0) res = matchRule(ref result, s, index, "", "THROUGH", "", "th-r-oo-");
                if (res == 0) res = matchRule(ref result, s, index, "", "THOSE", "", "th-oh-z-");
                if (res == 0) res = matchRule(ref result, s, index, "", "THOUGH", "\\s", "th-oh-");
                if (res == 0) res = matchRule(ref result, s, index, "\\s", "THUS", "", "th-uh-s-");
                if (res == 0) res = matchRule(ref result, s, index, "", "TH", "", "th-");
                if (res == 0) res = matchRule(ref result, s, index, vowels + consonants, "TED", "\\s", "t-ih-d-");
                if (res == 0) res = matchRule(ref result, s, index, "S", "TI", vowels + "N", "ch-");
                if (res == 0) res = matchRule(ref result, s, index, "", "TI", "O", "sh-");
                if (res == 0) res = matchRule(ref result, s, index, "", "TI", "A", "t-");
                if (res == 0) res = matchRule(ref result, s, index, "", "TIEN", "", "sh-uh-n-");
                if (res == 0) res = matchRule(ref result, s, index, "", "TUR", vowels, "ch-eh-r-");
                if (res == 0) res = matchRule(ref result, s, index, "", "TU", "A", "ch-oo-");
                if (res == 0) res = matchRule(ref result, s, index, "\\s", "TWO", "", "t-oo-");
                if (res == 0) res = matchRule(ref result, s, index, "", "T", "T", "");
                if (res == 0) {
                    result += "t-";
                    res = 1;
                }
                return res;
            // U gives y-oo- by default, oo- after coronal letters, uh- before a consonant at a
            // word end or before two consonants, and is silent right after G in the listed
            // contexts.
            case "U":
                res = 0;
                //RULES
                if (res == 0) res = matchRule(ref result, s, index, "\\s", "UN", "I", "y-oo-n-");
                if (res == 0) res = matchRule(ref result, s, index, "\\s", "UN", "", "uh-n-");
                if (res == 0) res = matchRule(ref result, s, index, "\\s", "UPON", "", "uh-p-aw-n-");
                if (res == 0) res = matchRule(ref result, s, index, coronal, "UR", vowels, "eh-r-");
                if (res == 0) res = matchRule(ref result, s, index, "", "UR", vowels, "y-eh-r-");
                if (res == 0) res = matchRule(ref result, s, index, "", "UR", "", "eh-r-");
                if (res == 0) res = matchRule(ref result, s, index, "", "U", consonant + "\\s", "uh-");
                if (res == 0) res = matchRule(ref result, s, index, "", "U", consonant + consonant, "uh-");
                if (res == 0) res = matchRule(ref result, s, index, "", "UY", "", "i");
                if (res == 0) res = matchRule(ref result, s, index, "\\sG", "U", vowels, "");
                if (res == 0) res = matchRule(ref result, s, index, "G", "U", suffix, "");
                if (res == 0) res = matchRule(ref result, s, index, "G", "U", vowels, "w-");
                if (res == 0) res = matchRule(ref result, s, index, vowels + "N", "U", "", "y-oo-");
                if (res == 0) res = matchRule(ref result, s, index, coronal, "UI", "", "oo-");
                if (res == 0) res = matchRule(ref result, s, index, coronal, "U", "", "oo-");
                if (res == 0) {
                    result += "y-oo-";
                    res = 1;
                }
                return res;
            // V is always v-, except VIEW which maps the whole spelling to v-y-oo-.
            case "V":
                res = 0;
                //RULES
                if (res == 0) res = matchRule(ref result, s, index, "", "VIEW", "", "v-y-oo-");
                if (res == 0) {
                    result += "v-";
                    res = 1;
                }
                return res;
            // W rules map WH to w-, WHO and WHOL to an h- sound, and WR to r-, so these spellings
            // consume the W and the following letter together.
            case "W":
                res = 0;
                //RULES
                if (res == 0) res = matchRule(ref result, s, index, "\\s", "WHERE", "", "w-eh-r-");
                if (res == 0) res = matchRule(ref result, s, index, "", "WA", "S", "w-ah-");
                if (res == 0) res = matchRule(ref result, s, index, "", "WA", "T", "w-ah-");
                if (res == 0) res = matchRule(ref result, s, index, "", "WHERE", "", "w-eh-r");
                if (res == 0) res = matchRule(ref result, s, index, "", "WHAT", "", "w-ah-t-");
                if (res == 0) res = matchRule(ref result, s, index, "", "WHOL", "", "h-oh-l-");
                if (res == 0) res = matchRule(ref result, s, index, "", "WHO", "", "h-oo-");
                if (res == 0) res = matchRule(ref result, s, index, "", "WH", "", "w-");
                if (res == 0) res = matchRule(ref result, s, index, "", "WAR", "", "w-ah-r-");
                if (res == 0) res = matchRule(ref result, s, index, "", "WOR", "", "w-eh-r-");
                if (res == 0) res = matchRule(ref result, s, index, "", "WR", "", "r-");
                if (res == 0) {
                    result += "w-";
                    res = 1;
                }
                return res;
            // X has no rules and always gives the two phonemes k-s-.
            case "X":
                res = 0;
                //RULES
                if (res == 0) {
                    result += "k-s-";
                    res = 1;
                }
                return res;
            // Y reads y- at a word start, ee- after a vowel and consonants, and ah-ee- or ih- in
            // short words made of consonants plus Y.
            case "Y":
                res = 0;
                //RULES
                if (res == 0) res = matchRule(ref result, s, index, "", "YOUNG", "", "y-uh-n-g-");
                if (res == 0) res = matchRule(ref result, s, index, "\\s", "YOU", "", "y-oo-");
                if (res == 0) res = matchRule(ref result, s, index, "\\s", "YES", "", "y-eh-s-");
                if (res == 0) res = matchRule(ref result, s, index, "\\s", "Y", "", "y-");
                if (res == 0) res = matchRule(ref result, s, index, vowels + consonant + consonants, "Y", "\\s", "ee-");
                if (res == 0) res = matchRule(ref result, s, index, vowels + consonant + consonants, "Y", "I", "ee-");
                if (res == 0) res = matchRule(ref result, s, index, "\\s" + consonants, "Y", "\\s", "ah-ee-");
                if (res == 0) res = matchRule(ref result, s, index, "\\s" + consonants, "Y", vowels, "ah-ee-");
                if (res == 0) res = matchRule(ref result, s, index, "\\s" + consonants, "Y", consonant + frontVowel + consonants + vowels, "ih-");
                if (res == 0) res = matchRule(ref result, s, index, "\\s" + consonants, "Y", consonant + vowels, "ah-ee-");
                if (res == 0) {
                    result += "ih-";
                    res = 1;
                }
                return res;
            // Z is z- by default, and ZZ maps to t-z- in one step.
            case "Z":
                res = 0;
                //RULES
                if (res == 0) res = matchRule(ref result, s, index, "", "ZZ", "", "t-z-");
                if (res == 0) {
                    result += "z-";
                    res = 1;
                }
                return res;
            // Each digit is read on its own as a word, so "42" becomes "f-u-r-t-oo-" rather than a
            // spoken number.
            case "1":
                result = result + "w-uh-n-";
                return 1;
            case "2":
                result = result + "t-oo-";
                return 1;
            case "3":
                result = result + "th-r-ee-";
                return 1;
            case "4":
                result = result + "f-u-r-";
                return 1;
            case "5":
                result = result + "f-ah-ee-v-";
                return 1;
            case "6":
                result = result + "s-ih-k-s-";
                return 1;
            case "7":
                result = result + "s-eh-v-eh-n-";
                return 1;
            case "8":
                result = result + "ay-t-";
                return 1;
            case "9":
                result = result + "n-ah-ee-n-";
                return 1;
            case "0":
                result = result + "z-ee-r-oh-";
                return 1;
            // Space and the listed punctuation add one hyphen; since every phoneme already ends in
            // a hyphen, splitting later yields an empty entry there, which speech plays as a 0.1 s
            // pause.
            case " ":
                result = result + "-";
                return 1;
            case ".":
                result = result + "-";
                return 1;
            case "!":
                result = result + "-";
                return 1;
            case "?":
                result = result + "-";
                return 1;
            // Any other character, including commas and apostrophes outside the listed rules, adds
            // nothing and consumes one character; result starts as an empty string in phEncode, so
            // it is never null here.
            default:
                result = result ?? "";
                return 1;
        }
    } // End translate function

    /// <summary>
    /// Returns midRule.Length and appends phoneme when the text at index spells midRule, the text
    /// before it ends with preRule and the text after it starts with postRule; otherwise returns 0
    /// and leaves result alone. Empty pre or post rules accept any context.
    /// </summary>
    private int matchRule(ref string result, string input, int index, string preRule, string midRule, string postRule, string phoneme) {
        // An empty middle could never advance the index, so it counts as no match.
        if (midRule.Length == 0) return 0;
        // pre runs from the start of input to the end of the candidate letters, so "preRule +
        // midRule + $" tests the left context. Example: input " HI ", index 1, mid "H" gives pre "
        // H". Mathf.Min keeps Substring in range; when it truncates, post is shorter than midRule
        // and the second check fails.
        string pre = input.Substring(0, Mathf.Min(index + midRule.Length, input.Length));
        string post = input.Substring(index);
        // The left check has no start anchor, so preRule only has to match the text ending right
        // before the middle; the right check anchors at index and needs postRule straight after
        // the middle.
        if (System.Text.RegularExpressions.Regex.IsMatch(pre, preRule + midRule +"$")) {
            if (System.Text.RegularExpressions.Regex.IsMatch(post, "^" + midRule + postRule)){
                result += phoneme;
                return midRule.Length;
            }
        }
        return 0;
    }

    /// <summary>
    /// The rules are written in uppercase, so the text is uppercased before encoding; a null string
    /// throws at ToUpper. The original text, not the uppercased one, is what start listeners
    /// receive.
    /// </summary>
    public void Speak(string s, float pitch, float pan, bool doGlitch = false, int p = 0) {
        SpeakPh(phEncode(s.ToUpper()), pitch, pan, doGlitch, p, s);
    }

    /// <summary>
    /// Use SpeakPh to speak a selection of phonenemes directly. They must be encoded in phononemic transcription, as such:
    /// a-b-c-d-e-f-g-h-i-j-k-l-m-n-o-p-q-r-s-t-u-v-w-x-y-z-zh-ch-sh-th-ah-eh-ih-oh-uh...
    /// aw-ow-ow-oi-ae-ee-ay-ar-er-ir-ur-or-oo-eu-y-oo(You)-yoo(uew)-y-uh-n-g-y-uh-n-g
    /// </summary>
    /// <param name="s">String of phonemes, seperated by hypens</param>
    /// <param name="pitch">How high or low should the computer speak?</param>
    /// <param name="pan">Panning of the source</param>
    /// <param name="doGlitch">Whether or not to glitch the speech</param>
    /// <param name="p">Speech with higher priority will interrupt all speech under the same tag of a lower priority.</param>
    /// <param name="text">Optional parameter to specify a readable version of the spoken text</param>
    public void SpeakPh(string s, float pitch, float pan, bool doGlitch, int p, string text = "") {
        // A lower p is a higher priority, as CaptionText ranks it. New speech is refused only while
        // this instance is speaking at a lower p; an equal or lower p stops the current clip and
        // coroutine. Note that the end events are not raised on this path.
        if (speaking && p <= priority) {
            // crSpeech is set when this instance started speech; if speaking is true only because
            // another instance started, this instance may hold no handle and only its flag is
            // cleared below.
            if (crSpeech != null) { //forgive me for this
                StopCoroutine(crSpeech);
                audioSrc.Stop();
            }
            // Clearing the flag lets the block below run, and keeps this instance's own
            // global-start handler, which fires inside that block, from stopping the coroutine
            // just started.
            speaking = false;
        }
        // When speaking is still true because p was larger than priority, the request is dropped
        // without any event.
        if (!speaking) {
            priority = p;
            audioSrc.panStereo = pan;
            // Example: "-h-ih--" splits into "", "h", "ih", "" and "", so empty entries mark the
            // pauses the encoder produced.
            string[] ps = s.Split(char.Parse("-"));
            // StartCoroutine runs the body up to its first yield at once, so the first phoneme
            // plays and onSpeak fires before the start events below are raised.
            crSpeech = StartCoroutine(speech(ps, pitch, doGlitch));
            if (onGlobalSpeakStart != null) {
                // Every enabled instance, this one included, runs RobotTTS_onGlobalSpeakStart from
                // here; that handler is what sets speaking true on this instance.
                onGlobalSpeakStart(Priority, text);
            }
            if (onSpeakStart != null) {
                onSpeakStart(Priority, text);
            }
        }
    }

    /// <summary>
    /// Playback for the list of phonemes will begin when called.  No input is neccessary.
    /// </summary>
    /// <param name="s">String array containing the phonemes to be played.</param>
    /// <param name="pitch">How high or low should the computer speak?</param>
    /// <returns></returns>
    private IEnumerator speech(string[] s, float pitch, bool doGlitch) {
        // Glitch state: -1 means glitching is off for this utterance, 0 means roll for a new
        // glitch after the next clip, and a positive value counts repeats still to come.
        int glitch = doGlitch ? 0 : -1;
        float playbackPitch = pitch;
        if (doGlitch)
            playbackPitch = pitch + UnityEngine.Random.Range(-0.12f, 0.12f);
        // There is no increment here; the check at the bottom of the loop decides whether to move
        // to the next phoneme or replay the current one.
        for (int i = 0; i < s.Length;) {
            if (phLookup.ContainsKey(s[i])) {
                audioSrc.clip = phLookup[s[i]];
                audioSrc.pitch = playbackPitch;
                // Assigning a new clip and calling Play replaces the one before, so a clip longer
                // than the step is cut off by the next phoneme.
                audioSrc.Play();
                if (onSpeak != null) {
                    onSpeak(s[i]);
                }
                if (onGlobalSpeak != null) {
                    onGlobalSpeak(s[i]);
                }
                // Step length shrinks as pitch rises: pitch 1 waits 0.075 s, pitch 1.5 waits 0.05
                // s. playbackPitch must be positive for a finite wait.
                yield return new WaitForSeconds(0.075f * (1f / playbackPitch));
                if (glitch == 0) {
                    // The float Range includes both ends, so the floor is 1 only for draws from 1
                    // to 1.05, roughly 5 percent; the integer Range gives 0 to 4. A glitch of 1 to
                    // 4 repeats starts after about 4 percent of clips.
                    glitch = Mathf.FloorToInt(UnityEngine.Random.Range(0f, 1.05f)) * UnityEngine.Random.Range(0, 5);
                } else if (glitch > 0) {
                    // Only repeats after the first raise glitch events, because the first repeat
                    // runs with the counter already lowered to the value that enters this branch.
                    if (onGlitch != null) {
                        onGlitch();
                    }
                    if (onGlobalGlitch != null) {
                        onGlobalGlitch();
                    }
                }
            } else {
                // A step with no clip, such as a word gap, draws a fresh pitch offset, so each
                // word can sit at a slightly different pitch.
                if (doGlitch)
                    playbackPitch = pitch + UnityEngine.Random.Range(-0.12f, 0.12f);
                if (onSpeak != null) {
                    onSpeak("");
                }
                if (onGlobalSpeak != null) {
                    onGlobalSpeak("");
                }
                // Unknown or empty entries wait a fixed 0.1 s regardless of pitch.
                yield return new WaitForSeconds(0.1f);
            }
            // Example: a roll of 3 after "h" drops to 2 here and replays "h"; that play raises a
            // glitch and drops to 1, the next raises a glitch and drops to 0, and the last play
            // rolls again. So a roll of n gives n extra plays and n - 1 glitch events.
            if (glitch > 0) {
                glitch--;
            } else {
                i++;
            }
        }
        // A final empty phoneme tells listeners that nothing is sounding any more before the end
        // events.
        if (onSpeak != null) {
            onSpeak("");
        }
        if (onGlobalSpeak != null) {
            onGlobalSpeak("");
        }
        // Raising the global end runs RobotTTS_onGlobalSpeakStop on every enabled instance, so all
        // of them accept new speech at any priority afterwards.
        if (onGlobalSpeakEnd != null) {
            onGlobalSpeakEnd();
        }
        if (onSpeakEnd != null) {
            onSpeakEnd();
        }
        // Cleared only after the end events, so a SpeakPh call made from an end listener still
        // sees the old handle.
        crSpeech = null;
    }
}
