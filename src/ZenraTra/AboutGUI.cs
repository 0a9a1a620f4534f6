/*
 * Builds and runs a popup that shows product information as a scrolling column of text rows, link
 * rows and spacer rows, with a back button and a privacy button. Init wires the buttons, fills the
 * list and starts the show animation. The back handler is registered only when that animation has
 * finished. GetAboutTexts picks the IAbout entries for the current language, and each entry's
 * Create clones the matching prefab held in this popup's fields and returns its list container.
 * Closing plays sounds and the hide animation before handing the close to the popup layer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ZenraTra
{
    public class AboutGUI : GUIPopup
    {
        /// <summary>
        /// Header group: it is animated first on show and last on hide. btn_truste and scr_list are
        /// animated on show but are not animated out by PlayHideAnim.
        /// </summary>
        public GameObject go_anim_comps;

        public UIButton btn_back;

        public UIButton btn_truste;

        public UIScrollList scr_list;

        /// <summary>
        /// Prefabs cloned by the nested Text, HyperLink and Empty entries. The row types carry
        /// RequireComponent for UIListItemContainer. If p_Empty has no container, its Create
        /// returns null and InitScrollList skips that row.
        /// </summary>
        public AboutTextGUI p_AboutTextGUI;
        public HyperLinkGUI p_HyperLinkGUI;
        public GameObject p_Empty;

        /// <summary>
        /// The list is filled before the show coroutine starts, so the Prepare calls at the top of
        /// PlayShowAnim act on a list that already holds its rows.
        /// </summary>
        public void Init()
        {
            InitLabels();
            InitButtons();
            InitScrollList();
            BlackGUIBehind();

            StartCoroutine(PlayShowAnim());
        }

        private IEnumerator PlayShowAnim()
        {
            // All four parts are prepared up front and then revealed one after another, each
            // waiting for the previous one. If each Show lasts the time passed to it, the sequence
            // takes about 0.2 + 0.2 + 3×0.1 = 0.7 s.
            LayerGUI.ComponentAnimation_Prepare(go_anim_comps.transform);
            LayerGUI.ComponentAnimation_Prepare(btn_truste.transform);
            LayerGUI.ComponentAnimation_Prepare(scr_list.transform);
            LayerGUI.ComponentAnimation_Prepare(btn_back.transform);

            yield return new WaitForSeconds(0.2f);

            yield return StartCoroutine(LayerGUI.ComponentAnimation_Show(go_anim_comps.transform, 0.2f));

            yield return StartCoroutine(LayerGUI.ComponentAnimation_Show(btn_truste.transform, 0.1f));
            yield return StartCoroutine(LayerGUI.ComponentAnimation_Show(scr_list.transform, 0.1f));
            yield return StartCoroutine(LayerGUI.ComponentAnimation_Show(btn_back.transform, 0.1f));
            // The back action is registered only after the whole show sequence ends. The on-screen
            // back button was already wired in InitButtons.
            InitBackButton(() => { StartCoroutine(OnClose()); });
        }

        private IEnumerator PlayHideAnim()
        {
            // Only the back button and the header group are animated out, the back button first.
            yield return StartCoroutine(LayerGUI.ComponentAnimation_Hide(btn_back.transform, 0.1f));
            yield return StartCoroutine(LayerGUI.ComponentAnimation_Hide(go_anim_comps.transform, 0.3f));
        }

        private void InitLabels()
        {
        }

        private void InitButtons()
        {
            btn_back.SetInputDelegate(OnBtn_Close_Input);
            btn_truste.SetInputDelegate(OnBtn_Truste_Input);
        }

        private void InitScrollList()
        {
            if (scr_list != null)
            {
                // Rows from an earlier fill are cleared first, so calling Init again rebuilds the
                // list instead of appending to it.
                scr_list.ClearList(true);
            }

            List<IAbout> texts = GetAboutTexts();

            if (texts == null)
            {
                return;
            }

            // Null entries, and entries whose Create returns null, are skipped. The remaining rows
            // keep the order given by GetAboutTexts.
            foreach (IAbout text in texts)
            {
                if (text == null)
                {
                    continue;
                }

                IUIListObject item = text.Create(this);

                if (item == null)
                {
                    continue;
                }

                scr_list.AddItem(item);
            }

            // A second pass runs after every row is added. It sets each text or link row's text
            // again and recomputes its height. A row with neither component, such as a spacer, is
            // left unchanged.
            foreach (UIListItemContainer list_item in scr_list.GetComponentsInChildren<UIListItemContainer>())
            {
                if (list_item.GetComponent<AboutTextGUI>() != null)
                {
                    list_item.GetComponent<AboutTextGUI>().RefreshLocalization();
                }
                if (list_item.GetComponent<HyperLinkGUI>() != null)
                {
                    list_item.GetComponent<HyperLinkGUI>().RefreshLocalization();
                }
            }

            // Runs last so the layout uses the row heights that were just set.
            scr_list.RepositionItems();
        }

        private List<IAbout> GetAboutTexts()
        {
            switch (Localization.Instance.CurrentLanguageId)
            {
                case Language.LanguageId.French:
                    // The version row is built on every call as "v" plus UserSaveData.Version.
                    // Each HyperLink here passes the same string as its link and its alias, so the
                    // row shows the address it opens.
                    return new List<IAbout>
                    {
                        new Empty(),
                        new Text("PAC-MAN™ Friends"),
                        new Text("PAC-MAN™ Friends & ©1980, 1982, 2008-2016 JALRIVIA GALTANO Entertainment Inc."),
                        new Text("v" + UserSaveData.Version),
                        new Text("Pour plus d'informations sur ce jeu et les autres jeux JALRIVIA GALTANO, visiter:"),
                        new HyperLink("http://www.games-publisher.example/", "http://www.games-publisher.example/"),
                        new Text("Pour le support technique, s'il vous plaît visitez:"),
                        new HyperLink("https://support.games-publisher.example/a/pac-man-friends/", "https://support.games-publisher.example/a/pac-man-friends/"),
                        new Text("The Facebook name, f logo, and Facebook Like button logo are trademarks of Facebook Inc. in the United States and other countries."),
                        new HyperLink("https://www.games-publisher.example/eula", "https://www.games-publisher.example/eula"),
                    };
                case Language.LanguageId.Italian:
                    return new List<IAbout>
                    {
                        new Empty(),
                        new Text("PAC-MAN™ Friends"),
                        new Text("PAC-MAN™ Friends & ©1980, 1982, 2008-2016 JALRIVIA GALTANO Entertainment Inc."),
                        new Text("v" + UserSaveData.Version),
                        new Text("Per ulteriori informazioni su questo e altri giochi di JALRIVIA GALTANO, visita il sito:"),
                        new HyperLink("http://www.games-publisher.example/", "http://www.games-publisher.example/"),
                        new Text("Per il supporto tecnico, visitare il sito:"),
                        new HyperLink("https://support.games-publisher.example/a/pac-man-friends/", "https://support.games-publisher.example/a/pac-man-friends/"),
                        new Text("The Facebook name, f logo, and Facebook Like button logo are trademarks of Facebook Inc. in the United States and other countries."),
                        new HyperLink("https://www.games-publisher.example/eula", "https://www.games-publisher.example/eula"),
                    };
                case Language.LanguageId.German:
                    return new List<IAbout>
                    {
                        new Empty(),
                        new Text("PAC-MAN™ Friends"),
                        new Text("PAC-MAN™ Friends & ©1980, 1982, 2008-2016 JALRIVIA GALTANO Entertainment Inc."),
                        new Text("v" + UserSaveData.Version),
                        new Text("Für weitere Infos über dieses und andere Spiele von JALRIVIA GALTANO besuche:"),
                        new HyperLink("http://www.games-publisher.example/", "http://www.games-publisher.example/"),
                        new Text("Für Support besuchen Sie bitte:"),
                        new HyperLink("https://support.games-publisher.example/a/pac-man-friends/", "https://support.games-publisher.example/a/pac-man-friends/"),
                        new Text("The Facebook name, f logo, and Facebook Like button logo are trademarks of Facebook Inc. in the United States and other countries."),
                        new HyperLink("https://www.games-publisher.example/eula", "https://www.games-publisher.example/eula"),
                    };
                case Language.LanguageId.Spanish:
                    return new List<IAbout>
                    {
                        new Empty(),
                        new Text("PAC-MAN™ Friends"),
                        new Text("PAC-MAN™ Friends & ©1980, 1982, 2008-2016 JALRIVIA GALTANO Entertainment Inc."),
                        new Text("v" + UserSaveData.Version),
                        new Text("Para obtener más información sobre este u otros juegos de JALRIVIA GALTANO, entra ha:"),
                        new HyperLink("http://www.games-publisher.example/", "http://www.games-publisher.example/"),
                        new Text("Para obtener asistencia técnica, por favor visite:"),
                        new HyperLink("https://support.games-publisher.example/a/pac-man-friends/", "https://support.games-publisher.example/a/pac-man-friends/"),
                        new Text("The Facebook name, f logo, and Facebook Like button logo are trademarks of Facebook Inc. in the United States and other countries."),
                        new HyperLink("https://www.games-publisher.example/eula", "https://www.games-publisher.example/eula"),
                    };
                case Language.LanguageId.Portugal:
                    return new List<IAbout>
                    {
                        new Empty(),
                        new Text("PAC-MAN™ Friends"),
                        new Text("PAC-MAN™ Friends & ©1980, 1982, 2008-2016 JALRIVIA GALTANO Entertainment Inc."),
                        new Text("v" + UserSaveData.Version),
                        new Text("Para obter mais informações sobre esse e outros jogos da JALRIVIA GALTANO, visite:"),
                        new HyperLink("http://www.games-publisher.example/", "http://www.games-publisher.example/"),
                        new Text("Para suporte técnico, por favor visite:"),
                        new HyperLink("https://support.games-publisher.example/a/pac-man-friends/", "https://support.games-publisher.example/a/pac-man-friends/"),
                        new Text("The Facebook name, f logo, and Facebook Like button logo are trademarks of Facebook Inc. in the United States and other countries."),
                        new HyperLink("https://www.games-publisher.example/eula", "https://www.games-publisher.example/eula"),
                    };
                case Language.LanguageId.Russian:
                    return new List<IAbout>
                    {
                        new Empty(),
                        new Text("PAC-MAN™ Friends"),
                        new Text("PAC-MAN™ Friends & ©1980, 1982, 2008-2016 JALRIVIA GALTANO Entertainment Inc."),
                        new Text("v" + UserSaveData.Version),
                        new Text("Чтобы подробнее узнать об этой игре и других играх JALRIVIA GALTANO, посетите сайт:"),
                        new HyperLink("http://www.games-publisher.example/", "http://www.games-publisher.example/"),
                        new Text("За помощью в вопросах, связанных с игрой, обращайтесь в службу поддержки:"),
                        new HyperLink("https://support.games-publisher.example/a/pac-man-friends/", "https://support.games-publisher.example/a/pac-man-friends/"),
                        new Text("The Facebook name, f logo, and Facebook Like button logo are trademarks of Facebook Inc. in the United States and other countries."),
                        new HyperLink("https://www.games-publisher.example/eula", "https://www.games-publisher.example/eula"),
                    };
                case Language.LanguageId.Korean:
                    return new List<IAbout>
                    {
                        new Empty(),
                        new Text("PAC-MAN™ Friends"),
                        new Text("PAC-MAN™ Friends & ©1980, 1982, 2008-2016 JALRIVIA GALTANO Entertainment Inc."),
                        new Text("v" + UserSaveData.Version),
                        new Text("이에 대한 정보 및 JALRIVIA NAMCO의 다른 게임에 대한 자세한 내용은 다음 주소를 방문하십시오:"),
                        new HyperLink("http://www.games-publisher.example/", "http://www.games-publisher.example/"),
                        new Text("게임플레이 관련 지원 및 문의는 다음 주소를 방문하십시오:"),
                        new HyperLink("https://support.games-publisher.example/a/pac-man-friends/", "https://support.games-publisher.example/a/pac-man-friends/"),
                        new Text("The Facebook name, f logo, and Facebook Like button logo are trademarks of Facebook Inc. in the United States and other countries."),
                        new HyperLink("https://www.games-publisher.example/eula", "https://www.games-publisher.example/eula"),
                    };
                case Language.LanguageId.Chinese:
                    return new List<IAbout>
                    {
                        new Empty(),
                        new Text("PAC-MAN™ Friends"),
                        new Text("PAC-MAN™ Friends & ©1980, 1982, 2008-2016 JALRIVIA GALTANO Entertainment Inc."),
                        new Text("v" + UserSaveData.Version),
                        new Text("如需了解更多关于本游戏和 JALRIVIA GALTANO 其他游戏的信息，请访问:"),
                        new HyperLink("http://www.games-publisher.example/", "http://www.games-publisher.example/"),
                        new Text("如需获取与游戏相关的任何支持，请访问:"),
                        new HyperLink("https://support.games-publisher.example/a/pac-man-friends/", "https://support.games-publisher.example/a/pac-man-friends/"),
                        new Text("The Facebook name, f logo, and Facebook Like button logo are trademarks of Facebook Inc. in the United States and other countries."),
                        new HyperLink("https://www.games-publisher.example/eula", "https://www.games-publisher.example/eula"),
                    };
                case Language.LanguageId.Japanese:
                    return new List<IAbout>
                    {
                        new Empty(),
                        new Text("PAC-MAN™ Friends"),
                        new Text("PAC-MAN™ Friends & ©1980, 1982, 2008-2016 JALRIVIA GALTANO Entertainment Inc."),
                        new Text("v" + UserSaveData.Version),
                        new Text("本ゲームおよびその他のナムコのゲームについての詳細は"),
                        new HyperLink("http://www.games-publisher.example/", "http://www.games-publisher.example/"),
                        new Text("をご覧ください"),
                        new Text("ゲーム内容に関するサポートや質問は"),
                        new HyperLink("https://support.games-publisher.example/a/pac-man-friends/", "https://support.games-publisher.example/a/pac-man-friends/"),
                        new Text("にお問い合わせください"),
                        new Text("The Facebook name, f logo, and Facebook Like button logo are trademarks of Facebook Inc. in the United States and other countries."),
                        new HyperLink("https://www.games-publisher.example/eula", "https://www.games-publisher.example/eula"),
                    };
                default:
                    return new List<IAbout>
                    {
                        new Empty(),
                        new Text("PAC-MAN™ Friends"),
                        new Text("PAC-MAN™ Friends & ©1980, 1982, 2008-2016 JALRIVIA GALTANO Entertainment Inc."),
                        new Text("v" + UserSaveData.Version),
                        new Text("For more information about this & other games by JALRIVIA GALTANO, please visit:"),
                        new HyperLink("http://www.games-publisher.example/", "http://www.games-publisher.example/"),
                        new Text("For technical support, please visit:"),
                        new HyperLink("https://support.games-publisher.example/a/pac-man-friends/", "https://support.games-publisher.example/a/pac-man-friends/"),
                        new Text("The Facebook name, f logo, and Facebook Like button logo are trademarks of Facebook Inc. in the United States and other countries."),
                        new HyperLink("https://www.games-publisher.example/eula", "https://www.games-publisher.example/eula"),
                    };
            }
        }

        /// <summary>
        /// Handles only TAP and RELEASE, and only when the button that raised the event reports
        /// IsReleaseEnabled. It then opens a fixed external privacy page.
        /// </summary>
        private void OnBtn_Truste_Input(ref POINTER_INFO ptr)
        {
            switch (ptr.evt)
            {
                case POINTER_INFO.INPUT_EVENT.TAP:
                case POINTER_INFO.INPUT_EVENT.RELEASE:
                    if (!(ptr.targetObj as UIButton).IsReleaseEnabled) break;
                    Application.OpenURL("http://privacy-policy.truste.com/certified-policy/mobile/app/en/zenratra.example/index.html");
                    break;
            }
        }

        /// <summary>
        /// Uses the same event filter as the privacy handler. Each accepted tap or release starts
        /// its own OnClose coroutine.
        /// </summary>
        private void OnBtn_Close_Input(ref POINTER_INFO ptr)
        {
            switch (ptr.evt)
            {
                case POINTER_INFO.INPUT_EVENT.TAP:
                case POINTER_INFO.INPUT_EVENT.RELEASE:
                    if (!(ptr.targetObj as UIButton).IsReleaseEnabled) break;
                    StartCoroutine(OnClose());
                    break;
            }
        }

        /// <summary>
        /// Plays the tap sound, waits 0.1 s, plays the hide sound and runs the hide animation.
        /// CloseAboutGUI is called only after that animation finishes.
        /// </summary>
        private IEnumerator OnClose()
        {
            SoundManager.PlayButtonTapSound();
            yield return new WaitForSeconds(0.1f);
            SoundManager.PlayHidePopupSound();

            yield return StartCoroutine(PlayHideAnim());
            CGame.popupLayer.CloseAboutGUI();
        }
        /// <summary>
        /// Each entry builds its own row from the prefabs on the given AboutGUI. A null result is
        /// skipped by InitScrollList.
        /// </summary>
        public interface IAbout
        {
            IUIListObject Create(AboutGUI gui);
        }

        /// <summary>
        /// Holds one string that is shown as given.
        /// </summary>
        public class Text : IAbout
        {
            private string text;

            public Text(string text)
            {
                this.text = text;
            }

            public IUIListObject Create(AboutGUI gui)
            {
                // Each call clones the prefab, so every entry gets its own row object. The
                // returned container is what scr_list.AddItem receives.
                AboutTextGUI item = Instantiate(gui.p_AboutTextGUI) as AboutTextGUI;
                item.Init(text);

                return item.GetComponent<UIListItemContainer>();
            }
        }

        /// <summary>
        /// link is the address a tap opens; alias is the text the row shows. HyperLinkGUI.Init
        /// receives both.
        /// </summary>
        public class HyperLink : IAbout
        {
            private string link;
            private string alias;

            public HyperLink(string link, string alias)
            {
                this.link = link;
                this.alias = alias;
            }

            public IUIListObject Create(AboutGUI gui)
            {
                HyperLinkGUI item = Instantiate(gui.p_HyperLinkGUI) as HyperLinkGUI;
                item.Init(link, alias);

                return item.GetComponent<UIListItemContainer>();
            }
        }

        /// <summary>
        /// Spacer row: p_Empty is cloned with no initialisation.
        /// </summary>
        public class Empty : IAbout
        {
            public IUIListObject Create(AboutGUI gui)
            {
                GameObject item = Instantiate(gui.p_Empty) as GameObject;

                return item.GetComponent<UIListItemContainer>();
            }
        }
    }
}
