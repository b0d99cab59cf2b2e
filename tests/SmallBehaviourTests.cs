/*
 * Checks small scene behaviours through what they move or show: the title's bob and the Tab
 * caption toggle, the water and cloud in Fishing, the Pachinko spinners and their sparks, and the
 * claw cable. Each test samples positions after waits and compares them with fixed amounts or with
 * the sine of the real time.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    /// <summary>Job 28: the small behaviours do what their code says in the scenes that hold them.</summary>
    public class SmallBehaviourTests : BonusTest
    {
        [Fact]
        public void TheTitleBobsAndTabHidesTheCaptionUnlessShiftIsHeld()
        {
            StartReturning();
            Transform title = Find<AnimateSin>().transform;
            // Sixty samples taken 0.05 s apart cover three seconds. The swing must span 0.3 to 0.6
            // and stay within 0.61 of y 3.
            float[] ys = Enumerable.Range(0, 60).Select(i => { Play("wait 0.05"); return title.position.y; }).ToArray();
            Assert.InRange(ys.Max() - ys.Min(), 0.3f, 0.6f);
            Assert.All(ys, y => Assert.InRange(y, 3f - 0.61f, 3f + 0.61f));

            Assert.NotNull(Find<CaptionText>());
            Input.Press("Tab");
            Engine.Frame();
            Assert.Null(Find<CaptionText>());
            Play("key LeftShift 0.1");
            // Holding Shift while Tab is let go keeps the caption hidden; a plain Tab press then
            // shows it again.
            Input.Press("LeftShift");
            Input.Release("Tab");
            Engine.Frame();
            Assert.Null(Find<CaptionText>());
            Input.Release("LeftShift");
            Play("key Tab");
            Assert.NotNull(Find<CaptionText>());
        }

        [Fact]
        public void FishingWaterSwaysAndTheCloudDrifts()
        {
            StartBonus("Fishing");
            LineRenderer water = Find<FishingTopWater>().GetComponent<LineRenderer>();
            Transform cloud = Find<MoveOverTime>().transform;
            float x = cloud.position.x;
            Play("wait 1");
            Assert.Equal(x + 0.25f, cloud.position.x, 2);
            // The cloud drifts 0.25 in one second. The water's third and fourth points follow the
            // same sine with factors 0.13 and -0.17.
            Assert.Equal(0.13f * Mathf.Sin(Time.realtimeSinceStartup), water.GetPosition(2).y, 3);
            Assert.Equal(-0.17f * Mathf.Sin(Time.realtimeSinceStartup), water.GetPosition(3).y, 3);
            Assert.Equal(-2f, water.GetPosition(2).x);
            NoErrors();
        }

        [Fact]
        public void SpinnersTurnStopOnAHitAndTheirSparksClearAway()
        {
            StartBonus("Pachinko");
            Spin spinner = Find<Spin>();
            float z = spinner.transform.rotation.eulerAngles.z;
            Play("wait 0.5");
            // Euler angles wrap at 360, so the 45 degrees turned in half a second are taken modulo
            // 360; for example, 340 becomes 25.
            Assert.Equal((z + 45f) % 360f, spinner.transform.rotation.eulerAngles.z, 1);
            Play("button Fire1");
            WaitFor(() => !spinner.On, 3f);
            z = spinner.transform.rotation.eulerAngles.z;
            Assert.NotEmpty(Object.FindObjectsOfType<SelfCleaningParticleSystem>());
            Play("wait 1.5");
            // After the hit the spinner holds its angle, and the sparks remove themselves within
            // 1.5 s.
            Assert.Equal(z, spinner.transform.rotation.eulerAngles.z, 3);
            Assert.Empty(Object.FindObjectsOfType<SelfCleaningParticleSystem>());
            NoErrors();
        }

        [Fact]
        public void TheClawCableJoinsTheRailAndTheClaw()
        {
            StartBonus("Claw");
            LineRenderer cable = Find<Connection>().GetComponent<LineRenderer>();
            Play("mouse 5 0", "wait 0.1");
            Transform claw = Find<ClawMech>().transform;
            Assert.Equal(2f, claw.position.x, 3);
            Assert.Equal(claw.position, cable.GetPosition(1));
            // Point 1 of the cable follows the claw, now at x 2, while point 0 stays at the rail.
            Assert.Equal(new Vector3(0, 5.5f, 0), cable.GetPosition(0));
            NoErrors();
        }
    }
}
