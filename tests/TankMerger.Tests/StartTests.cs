/*
 * Checks the first run: the terms screen shows until it is accepted, then gameplay starts with one
 * regular box to tap, no coins and a hint.
 */
using System;
using UnityEngine;
using Xunit;

namespace TankMerger.Tests
{
    public class StartTests
    {
        [Fact]
        public void AcceptingTheTermsReachesGameplayWithABoxOnTheBoard()
        {
            string terms = Game.Start(acceptTerms: false);
            Assert.Contains("Accept", terms);

            Game.Play("tap Accept", "wait 1");
            string screen = Game.Play("show");

            Assert.Contains("Gameplay", screen);
            Assert.DoesNotContain("GDPR", screen);
            Assert.Contains("Box(Clone) sprite=regular_box [tap]", screen);
            Assert.Contains("Money \"0\"", screen);
            Assert.Contains("Hint: tap Box(Clone)", screen);
            // The plane shadows pool must keep its local position over the next two seconds of
            // play.
            Transform planes = Game.Find<BackgroundShadows>().planesShadowsPool.transform;
            Vector3 planesAt = planes.localPosition;
            Game.Play("wait 2");
            Assert.Equal(planesAt, planes.localPosition);
            Assert.Empty(Engine.Errors);
        }
    }
}
