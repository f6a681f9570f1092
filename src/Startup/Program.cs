/*
 * Start registers a builder for each of the four scenes with SceneManager, asks for Splash to load
 * and runs Engine.Frame once; Main then passes console input and output to PlayerLoop.Run. Each
 * builder creates its scene's objects in code instead of loading them. The GDPR builder also wires
 * its buttons and toggle to a TermsAndConditions component and passes the built objects to its
 * named fields through Kit.Set.
 */
using System;
using TankMerger.GDPR;
using TankMerger.Initialization;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace TankMerger.Startup
{
    // The start Unity would give the game: each scene's builder is registered, Splash loads, the player loop runs.
    public static class Program
    {
        public static void Main()
        {
            Start();
            PlayerLoop.Run(Console.In, Console.Out);
        }

        public static void Start()
        {
            SceneManager.Register(SceneNames.SPLASH, BuildSplash);
            SceneManager.Register(SceneNames.GDPR, BuildGdpr);
            SceneManager.Register(SceneNames.INIT, BuildInit);
            SceneManager.Register(SceneNames.GAMEPLAY, GameplayScene.Build);
            // Loading is requested only after every builder is registered, so each scene has its
            // builder in place before the first one loads.
            SceneManager.LoadSceneAsync(SceneNames.SPLASH, LoadSceneMode.Single);
            Engine.Frame();
        }

        private static void BuildSplash()
        {
            Transform canvas = Kit.Node("Splash", null, 540, 960, 1080, 1920).transform;
            Kit.Label("Title", canvas, "TANK MERGER");
            canvas.gameObject.AddComponent<SplashScreen>();
        }

        private static void BuildGdpr()
        {
            Transform canvas = Kit.Node("GDPR", null, 540, 960, 1080, 1920).transform;
            TermsAndConditions terms = canvas.gameObject.AddComponent<TermsAndConditions>();
            GameObject header = Kit.Label("Terms", canvas, "Please accept the terms and conditions and the privacy policy to play.").gameObject;
            RectTransform scroll = Kit.Node("Scroll", canvas).GetComponent<RectTransform>();
            Button close = Kit.Tappable("Close", canvas);
            // The click handler is bound to the TermsAndConditions instance added above, so that
            // component has to exist before any button that uses its methods is built.
            Button moreInfo = Kit.Tappable("MoreInfo", canvas, terms.ToggleMoreInfo, "", 0, -300);
            RectTransform moreInfoView = Kit.Node("MoreInfoView", canvas, 0, -450).GetComponent<RectTransform>();
            Kit.Label("Text", moreInfoView, "Personalized ads use your data to show ads that fit you.");
            Toggle adsConsent = Kit.Add<Toggle>("AdsConsent", moreInfoView, 0, -100);
            adsConsent.onValueChanged.AddListener(terms.OnAdsConsentToggled);
            GameObject accept = Kit.Tappable("Accept", canvas, terms.AcceptTermsAndConditions, "ACCEPT", 0, -700).gameObject;
            Kit.Set(terms, "gdprElements", new System.Collections.Generic.List<GameObject> { header, accept });
            Kit.Set(terms, "closeButton", close);
            Kit.Set(terms, "scroll", scroll);
            Kit.Set(terms, "moreInfoButton", moreInfo);
            Kit.Set(terms, "moreInfoView", moreInfoView);
            Kit.Set(terms, "adsConsentToggle", adsConsent);
        }

        private static void BuildInit()
        {
            // The Init scene holds only an Initializer object; all of its work happens in that
            // component.
            new GameObject("Initializer").AddComponent<Initializer>();
        }
    }
}
