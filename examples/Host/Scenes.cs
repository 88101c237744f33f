// The host's scenes: registers a builder for every scene the scripts load (rooms in Scenes*.cs files).
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        // The room scenes (Tutorial, Top, Alerm, Figures, Title (Elf)...) of that app.
        static partial void RegisterRooms(string app);

        public static string Register(string app)
        {
            // VirtualGate is not a title of its own: it runs with the ElfSwim title. Any other app
            // name must name a member of AppTitleList, or Enum.Parse throws.
            bool gate = app == "VirtualGate";
            AppBuildSettings.ActiveTitle = gate ? AppBuildSettings.AppTitleList.ElfSwim
                : (AppBuildSettings.AppTitleList)Enum.Parse(typeof(AppBuildSettings.AppTitleList), app);
            // The room and alarm scenes are registered for both kinds of app. Only the first scene
            // and the setup scenes differ.
            RegisterRooms(app);
            RegisterAlarmScenes(app);
            if (gate)
            {
                // For VirtualGate the first scene, "Launch", holds only the licence check; none of
                // the mobile setup scenes are registered.
                Engine.RegisterScene("Launch", Licence);
                return "Launch";
            }
            Engine.RegisterScene("Launch", Launch);
            // Both config scenes share one builder; only the second one gets its own alert panel.
            Engine.RegisterScene("InitialConfig", () => Config(false));
            Engine.RegisterScene("UserConfig", () => Config(true));
            Engine.RegisterScene("BGPreset", () => Build.Image("BG", Build.Go("BGPreset", null, typeof(Canvas)).transform));
            Engine.RegisterScene("SetupGoggle", SetupGoggleScene);
            Engine.RegisterScene("Calibration", CalibrationScene);
            // The name returned is the scene Engine.Start is given to load first.
            return "Launch";
        }

        // Mobile first scene: the launcher, the data download panel, the alert panel and the (inactive) attention screens.
        static void Launch()
        {
            GameObject root = Build.Go("Downloader", null, typeof(Canvas));
            AssetBundleDownloader downloader = root.AddComponent<AssetBundleDownloader>();
            // The download body starts transparent and inactive, as do the progress and complete
            // parts, leaving it to AssetBundleDownloader to reveal them.
            CanvasGroup body = Build.Group("Body", root.transform, 0f, false);
            GameObject progress = Build.Go("Progress", body.transform);
            GameObject complete = Build.Go("Complete", body.transform);
            GameObject tips = Build.Go("Tips", body.transform);
            Build.Set(downloader, "body", body.gameObject);
            Build.Set(downloader, "canvasGroup", body);
            Build.Set(downloader, "appLogo", Build.Go("AppLogo", body.transform).transform);
            Build.Set(downloader, "progressObj", progress);
            Build.Set(downloader, "completeObj", complete);
            Build.Set(downloader, "tipsObj", tips);
            Build.Set(downloader, "progressBar", Build.Image("Bar", progress.transform));
            Build.Set(downloader, "progressPer", Build.Text("Percent", progress.transform));
            Build.Set(downloader, "progressTask", Build.Text("Task", progress.transform));
            Build.Set(downloader, "downloadState", Build.Text("State", progress.transform));
            Build.Set(downloader, "tipsText", Build.Text("Text", tips.transform));
            progress.SetActive(false);
            complete.SetActive(false);

            // The alert panel has no parent here, so it is a root of this scene.
            Build.Alert();

            // The attention screens start hidden twice over: the group's alpha is 0 and the whole
            // object is made inactive below.
            GameObject attentions = Build.Go("Attentions", null, typeof(Canvas), typeof(CanvasGroup));
            Attentions script = attentions.AddComponent<Attentions>();
            attentions.GetComponent<CanvasGroup>().alpha = 0f;
            Build.Button(Build.Go("Skip", attentions.transform), script, "OnSkipTween");
            Image[] screens = new Image[3];
            for (int i = 0; i < 3; i++)
            {
                // Only the first screen starts opaque; screens 2 and 3 start at alpha 0.
                screens[i] = Build.Image("Attention" + (i + 1), attentions.transform, i == 0 ? 1f : 0f);
                screens[i].sprite = Build.Sprite("attention_" + (i + 1));
            }
            GameObject config = Build.Go("Config", attentions.transform);
            GameObject start = Build.Go("Start", attentions.transform);
            Build.Button(config, script, "OnOpenUserConfig");
            Build.Set(script, "attentoionsCg", attentions.GetComponent<CanvasGroup>());
            Build.Set(script, "attentions", screens);
            Build.Set(script, "elfAttentionSprites", Build.Sprites("attention_elf_1", "attention_elf_2", "attention_elf_3"));
            Build.Set(script, "userConfigPrefab", UserConfigPrefab());
            Build.Set(script, "mainCanvas", attentions.GetComponent<Canvas>());
            Build.Set(script, "configButton", config);
            // The Button returned by the helper is stored in the script's field, so the Start
            // object carries one Button that both the click handler and the script use.
            Build.Set(script, "startButton", Build.Button(start, script, "OnTransition"));
            config.SetActive(false);
            start.SetActive(false);
            attentions.SetActive(false);

            Launcher launcher = Build.Go("Launcher").AddComponent<Launcher>();
            Build.Set(launcher, "downloader", downloader);
            // The launcher holds the attentions object while it is still inactive.
            Build.Set(launcher, "attentions", attentions);
        }

        // InitialConfig (added over the first scene, whose alert panel it uses) and UserConfig (its own alert panel).
        static void Config(bool alert)
        {
            // The settings panel is handed to the launcher as a prefab and not placed in the
            // scene.
            UserCofingLauncher launcher = Build.Go("UserCofingLauncher").AddComponent<UserCofingLauncher>();
            Build.Set(launcher, "userConfigPrefab", UserConfigPrefab());
            if (alert)
            {
                Build.Alert();
            }
        }

        // The settings panel: general menu, one menu of toggles per setting (VR mode, ThumbCon, graphics), VG info panel.
        static GameObject UserConfigPrefab()
        {
            GameObject root = Engine.NewPrefab("UserConfig");
            root.AddComponent<Canvas>();
            UserConfig config = root.AddComponent<UserConfig>();
            // The general menu and every submenu start transparent, not interactable and not
            // blocking raycasts. Until UserConfig changes that, a click command on their buttons
            // prints "not interactable" and does nothing.
            CanvasGroup general = Build.Group("General", root.transform, 0f);
            general.interactable = false;
            general.blocksRaycasts = false;
            string[] menus = { "VRMode", "ThumbCon", "Graphics" };
            string[][] options = { new[] { "Both", "Mono" }, new[] { "None", "ThumbCon", "Move" }, new[] { "Low", "Mid", "High" } };
            UserConfig.MenuItem[] items = new UserConfig.MenuItem[3];
            CanvasGroup[] contents = new CanvasGroup[3];
            Transform[] lists = new Transform[3];
            for (int i = 0; i < 3; i++)
            {
                GameObject item = Build.Go(menus[i], general.transform);
                // The menu's index is the fixed argument, so the ThumbCon item calls
                // OnOpenMenu(1).
                Build.Button(item, config, "OnOpenMenu", i);
                items[i] = new UserConfig.MenuItem { label = menus[i], image = Build.Image("Logo", item.transform), text = Build.Text("Label", item.transform) };
                contents[i] = Build.Group(menus[i] + "Menu", root.transform, 0f);
                contents[i].interactable = false;
                contents[i].blocksRaycasts = false;
                // The toggles of a submenu share that submenu's ToggleGroup.
                ToggleController controller = contents[i].gameObject.AddComponent<ToggleController>();
                ToggleGroup group = contents[i].gameObject.AddComponent<ToggleGroup>();
                lists[i] = Build.Go("Options", contents[i].transform).transform;
                foreach (string option in options[i])
                {
                    ExToggle toggle = Build.Go(option, lists[i]).AddComponent<ExToggle>();
                    toggle.isOn = false;
                    toggle.group = group;
                    toggle.logo = Build.Image("Logo", toggle.transform);
                    toggle.logo.sprite = Build.Sprite("logo_" + option);
                    toggle.label = Build.Text("Label", toggle.transform, option);
                    // Each toggle reports its selection to two listeners, added in this order: the
                    // submenu's ToggleController first, then UserConfig.
                    toggle.onSelectIndex.AddPersistentListener(controller, "OnSelectIndex");
                    toggle.onSelectIndex.AddPersistentListener(config, "OnSelect");
                }
                Build.Button(Build.Go("Save", contents[i].transform), config, "OnSaveConfig");
                Build.Button(Build.Go("Back", contents[i].transform), config, "OnCloseMenu");
            }
            // Transform.Find with a plain name looks among direct children, so this is the "Move"
            // toggle of the ThumbCon options list.
            GameObject inactive = Build.Go("Inactive", lists[1].Find("Move"));
            Build.Button(inactive, config, "OnInactiveButton");
            inactive.SetActive(false);

            Build.Button(Build.Go("QandA", general.transform), config, "OnQandA");
            Build.Button(Build.Go("ThumbConInfo", general.transform), config, "OnThumbConInfo");
            Build.Button(Build.Go("InputCode", general.transform), config, "OnOpenInputCode");
            Build.Button(Build.Go("ClearCache", general.transform), config, "OnClearCache");
            Build.Button(Build.Go("VGInfo", general.transform), config, "OnOpenVGInfo");
            Image banner = Build.Image("VGSite", general.transform);
            Build.Button(banner.gameObject, config, "OnVGSite");
            Build.Button(Build.Go("Close", general.transform), config, "OnClose");

            CanvasGroup info = Build.Group("VGInfo", root.transform, 0f, false);
            Transform body = Build.Go("Body", info.transform).transform;
            Build.Button(Build.Go("Site", body), config, "OnVGSite");
            Build.Button(Build.Go("Close", body), config, "OnCloseVGInfo");

            // The arrays are stored in the index order used above: VRMode, ThumbCon, Graphics.
            Build.Set(config, "configContents", contents);
            Build.Set(config, "thumConMoveInactive", inactive);
            Build.Set(config, "generalMenuCanvas", general);
            Build.Set(config, "generalMenuItems", items);
            Build.Set(config, "contentsMenuItems", lists);
            Build.Set(config, "vgInfoBG", info);
            Build.Set(config, "vgInfoAlertBody", body);
            Build.Set(config, "vgMainImage", banner);
            // The banner sprites are given in the order SagiriCasual, SagiriSwim, ElfSwim.
            Build.Set(config, "vgMainImageSprites", Build.Sprites("vg_main_SagiriCasual", "vg_main_SagiriSwim", "vg_main_ElfSwim"));
            return root;
        }

        static void SetupGoggleScene()
        {
            GameObject root = Build.Go("SetupGoggle", null, typeof(Canvas));
            SetupGoggle script = root.AddComponent<SetupGoggle>();
            // The goggle setup scene is one canvas with a single Next button.
            Build.Button(Build.Go("Next", root.transform), script, "OnNext");
        }

        static void CalibrationScene()
        {
            GameObject root = Build.Go("Calibration", null, typeof(Canvas));
            Calibration script = root.AddComponent<Calibration>();
            // The calibration scene's Done button calls OnNext on the Calibration script.
            Build.Button(Build.Go("Done", root.transform), script, "OnNext");
        }

        // VirtualGate first scene: the licence check; only a passed check leads into the app.
        static void Licence()
        {
            GameObject root = Build.Go("VGAPI");
            VGAPI api = root.AddComponent<VGAPI>();
            // The result handler sits on the same object as VGAPI and is called through a
            // persistent listener on its result event.
            api.onResult.AddPersistentListener(root.AddComponent<LicenceResult>(), "OnResult");
        }
    }

    // The VirtualGate scene's answer to the licence check: into the title on success, quit on refusal.
    public class LicenceResult : MonoBehaviour
    {
        /// <summary>
        /// On success the scene named "Title (Elf)" is loaded; any other result calls
        /// Application.Quit.
        /// </summary>
        public void OnResult(bool passed, int statusCode)
        {
            if (passed)
            {
                SceneManager.LoadScene("Title (Elf)");
            }
            else
            {
                Application.Quit();
            }
        }
    }
}
