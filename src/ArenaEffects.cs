/*
 * Produces the screen effects for events raised across the game by driving the main camera's
 * CGACamera. Card placement and dealing give a small resolution jitter. Breaks, blow-ups and flash
 * requests give a background colour flash with a stronger jitter, and breaks also spawn a
 * break-effect prefab at the event position. Each effect goes through the Flashing setting and
 * then the single resetBg coroutine, which restores the camera afterwards.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ArenaEffects : MonoBehaviour
{
    [SerializeField]
    private Transform pf_brickBreakEffect;

    private CGACamera cam;
    private Coroutine crResetBg;

    void Start()
    {
        cam = Camera.main.GetComponent<CGACamera>();
    }

    private void OnEnable()
    {
        // Every subscription here has a matching removal in OnDisable, so a disabled component
        // never receives events; add or remove handlers in both places together.
        Brick.OnBreak += Brick_OnBreak;

        CardMouse.OnPlace += CardMouse_OnPlace;
        CardMouse.OnPlaceFail += CardMouse_OnPlace;
        CardMouse.OnPutUp += CardMouse_OnPutUp;

        Table.OnDeal += Table_OnDeal;

        Bouncer.OnEffectsRequest += Flash;

        TitleScreen.OnRequsetFlash += Flash;
        MatchGame.OnRequsetFlash += Flash;
        Spin.OnHit += Brick_OnBreak;
        MinesGame.OnBlowUp += Brick_OnBreak;
        BaseballBat.OnBreak += Brick_OnBreak;
        GameUnlockDisplay.OnUnlockFX += Flash;
    }

    private void OnDisable()
    {
        Brick.OnBreak -= Brick_OnBreak;

        CardMouse.OnPlace -= CardMouse_OnPlace;
        CardMouse.OnPlaceFail -= CardMouse_OnPlace;
        CardMouse.OnPutUp -= CardMouse_OnPutUp;
        Table.OnDeal -= Table_OnDeal;

        Bouncer.OnEffectsRequest -= Flash;

        TitleScreen.OnRequsetFlash -= Flash;
        MatchGame.OnRequsetFlash -= Flash;
        Spin.OnHit -= Brick_OnBreak;
        MinesGame.OnBlowUp -= Brick_OnBreak;
        BaseballBat.OnBreak -= Brick_OnBreak;
        GameUnlockDisplay.OnUnlockFX -= Flash;
    }

    private void Table_OnDeal(bool activeDeal)
    {
        // Only an active deal jitters the camera.
        if(activeDeal)
            CardMouse_OnPlace();
    }

    private bool CardMouse_OnPutUp(Card c)
    {
        CardMouse_OnPlace();
        return false;
    }

    private void CardMouse_OnPlace()
    {
        if(Settings.CheckSettingBool(Settings.Setting.Flashing))
        {
            // A smaller, always-positive jitter than Flash uses, and the background is left
            // unchanged.
            cam.rezAdjust.x = Random.Range(0.2f, 0.5f);
            cam.rezAdjust.y = Random.Range(0.2f, 0.5f);
            // Stopping the running reset before starting a new one means only one coroutine
            // restores the camera, so an older one cannot end a newer effect early.
            if (crResetBg != null)
                StopCoroutine(crResetBg);
            crResetBg = StartCoroutine(resetBg());
        }
            
    }

    private void Brick_OnBreak(Vector2 position)
    {
        // The effect is parented to this object but placed at the world position carried by the
        // event.
        Transform t = Instantiate(pf_brickBreakEffect, transform);
        t.position = position;

        Flash();
    }

    /// <summary>
    /// These delegate types are also the event types of Brick, BaseballBat and Bouncer, so those
    /// classes can be hooked to the handlers here.
    /// </summary>
    public delegate void ExplosionRequestHandler(Vector2 position);
    public delegate void FlashRequestHandler();

    private void Flash()
    {
        if (Settings.CheckSettingBool(Settings.Setting.Flashing))
        {
            // Integer Random.Range excludes its upper bound, so the background index is 1 to 6;
            // index 0 is what resetBg restores.
            cam.SetBackground((uint)Random.Range(1, 7));
            // Each component becomes a random value in [-1, 1], with its sign chosen by a coin
            // flip.
            cam.rezAdjust.x = Random.value * (Random.value > 0.5 ? 1 : -1);
            cam.rezAdjust.y = Random.value * (Random.value > 0.5 ? 1 : -1);
            if (crResetBg != null)
                StopCoroutine(crResetBg);

            crResetBg = StartCoroutine(resetBg());
        }
    }

    /// <summary>
    /// Waits one frame, keeps jittering the resolution for 0.1 to 0.125 seconds of unscaled time,
    /// and then puts back background 0, rezAdjust (1, 1) and solid-colour clearing.
    /// </summary>
    IEnumerator resetBg()
    {
        yield return null;

        if (Settings.CheckSettingBool(Settings.Setting.Flashing))
            cam.UnityCamera.clearFlags = CameraClearFlags.Nothing;

        float duration = Random.Range(0.1f, 0.125f);
        float t = 0f;

        while (t < duration)
        {
            cam.rezAdjust.x = Random.value * (Random.value > 0.5 ? 1 : -1);
            cam.rezAdjust.y = Random.value * (Random.value > 0.5 ? 1 : -1);
            // Unscaled time keeps the effect the same length when the time scale changes.
            t += Time.unscaledDeltaTime;
            yield return null;
        }
   
        cam.SetBackground(0);
        cam.rezAdjust = Vector2.one;
        cam.UnityCamera.clearFlags = CameraClearFlags.SolidColor;
    }
}
