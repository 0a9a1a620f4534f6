/*
 * Builds and runs an About popup. Init wires the two buttons, fills a scroll list with rows chosen
 * by the current language, darkens the screen behind the popup and starts the show animation.
 * GetAboutTexts returns plain data rows (text, link or spacer). InitScrollList turns each row into
 * an instance of the matching prefab and appends it to scr_list in list order. The back button
 * responds from Init onward, and the back callback is registered once the show animation ends;
 * both routes run OnClose, which plays sounds, runs the hide animation and then asks the popup
 * layer to close this popup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AboutGUI : GUIPopup
{

    //--------------------------------------------------------------------------------------------------------------------
    public GameObject go_anim_comps;

    /// <summary>
    /// Closes the popup on tap or release through OnBtn_Close_Input; it is the last element shown
    /// and the first one hidden.
    /// </summary>
    public UIButton btn_back;
    /// <summary>
    /// Opens a fixed external page in the browser through OnBtn_Truste_Input.
    /// </summary>
    public UIButton btn_truste;

    /// <summary>
    /// Receives one item per row built in InitScrollList, in the same order as the list from
    /// GetAboutTexts.
    /// </summary>
    public UIScrollList scr_list;

    /// <summary>
    /// Prefab cloned for each AboutText1 row; the clone's UIListItemContainer is what gets added to
    /// scr_list.
    /// </summary>
    public AboutTextGUI p_AboutTextGUI;
    /// <summary>
    /// Prefab cloned for each AboutHyperLink row; as with text rows, its UIListItemContainer is the
    /// added item.
    /// </summary>
    public HyperLinkGUI p_HyperLinkGUI;
    /// <summary>
    /// Spacer prefab cloned for each AboutEmpty row; it is instantiated as a plain GameObject
    /// because it needs no initialisation.
    /// </summary>
    public GameObject p_Empty;
    //--------------------------------------------------------------------------------------------------------------------
    //--------------------------------------------------------------------------------------------------------------------

    public void Init()
    {
        InitLabels();
        // Both buttons accept input from here on, before the show animation has revealed them.
        InitButtons();

        // The list is filled before the show animation starts, so rows are in place when scr_list
        // appears.
        InitScrollList();

        BlackGUIBehind();
        // Runs as a coroutine, so Init returns before any element is shown.
        StartCoroutine(PlayShowAnim());

    }

    /// <summary>
    /// Reveals the popup's parts one at a time and only then registers the back callback.
    /// </summary>
    IEnumerator PlayShowAnim()
    {
        // All four transforms are prepared before the delay, so each is set up before any show
        // step begins.
        ComponentAnimation_Prepare(go_anim_comps.transform);
        ComponentAnimation_Prepare(btn_truste.transform);
        ComponentAnimation_Prepare(scr_list.transform);
        ComponentAnimation_Prepare(btn_back.transform);

        yield return new WaitForSeconds(0.2f);

        // Each yield on StartCoroutine waits for that show step to finish, so the elements appear
        // strictly in this order after the 0.2 s delay.
        yield return StartCoroutine(ComponentAnimation_Show(go_anim_comps.transform, 0.2f));

        yield return StartCoroutine(ComponentAnimation_Show(btn_truste.transform, 0.1f));
        yield return StartCoroutine(ComponentAnimation_Show(scr_list.transform, 0.1f));
        yield return StartCoroutine(ComponentAnimation_Show(btn_back.transform, 0.1f));

        // Registered only after every show step has finished, so this route to OnClose is not
        // available while the popup is still animating in.
        InitBackButton(() => { StartCoroutine(OnClose()); });
    }

    /// <summary>
    /// Hides btn_back and then go_anim_comps, each step waiting for the one before; btn_truste and
    /// scr_list get no hide step of their own.
    /// </summary>
    IEnumerator PlayHideAnim()
    {

        yield return StartCoroutine(ComponentAnimation_Hide(btn_back.transform, 0.1f));
        yield return StartCoroutine(ComponentAnimation_Hide(go_anim_comps.transform, 0.3f));

    }

    void InitLabels()
    {

    }

    /// <summary>
    /// Both buttons share the same event filtering, handling only RELEASE and TAP.
    /// </summary>
    void InitButtons()
    {
        btn_back.SetInputDelegate(OnBtn_Close_Input);
        btn_truste.SetInputDelegate(OnBtn_Truste_Input);
    }

    /// <summary>
    /// Turns the data rows from GetAboutTexts into list items, choosing a prefab by each row's
    /// runtime type.
    /// </summary>
    void InitScrollList()
    {

        // Empties the list before rows are appended.
        if (scr_list != null)
        {
            scr_list.ClearList(true);
        }

        List<AboutText> aboutTexts = GetAboutTexts();
        // For one specific bundle identifier, an extra row showing CGame.SUBVERSION goes to index
        // 0, above the spacer row that every language list starts with.
        if (ReceiptValidator.GetBundleIdentifier() == "com.zalderex.zenratra3")
        {
            aboutTexts.Insert(0, new AboutText1("Internal version: " + CGame.SUBVERSION.ToString()));
        }

        if (aboutTexts != null)
        {
            foreach (AboutText item in aboutTexts)
            {
                // Null entries are skipped and produce no row.
                if (item == null)
                {
                    continue;
                }

                // The runtime type picks the prefab; an AboutText of any other type matches no
                // branch and adds no row.
                if (item is AboutText1)
                {
                    AboutTextGUI about_text = Instantiate(p_AboutTextGUI) as AboutTextGUI;
                    // AboutTextGUI sizes itself from the text's line count inside Init, so the
                    // item is added at its final height.
                    about_text.Init((item as AboutText1).Text);
                    scr_list.AddItem(about_text.GetComponent<UIListItemContainer>());
                }
                else if (item is AboutHyperLink)
                {
                    HyperLinkGUI hyper_link = Instantiate(p_HyperLinkGUI) as HyperLinkGUI;
                    // Link is the address opened on tap and Alias is the text displayed; every
                    // list here passes the same string for both.
                    hyper_link.Init((item as AboutHyperLink).Link, (item as AboutHyperLink).Alias);
                    scr_list.AddItem(hyper_link.GetComponent<UIListItemContainer>());
                }
                else if (item is AboutEmpty)
                {
                    // Instantiate returns Object, so the clone is cast to GameObject to reach
                    // GetComponent.
                    GameObject empty_obj = Instantiate(p_Empty) as GameObject;
                    scr_list.AddItem(empty_obj.GetComponent<UIListItemContainer>());
                }
            }
        }

    }

    List<AboutText> GetAboutTexts()
    {
        switch (Localization.Instance.CurrentLanguageId)
        {
            case Language.eLanguage.French:
                {
                    List<AboutText> aboutTexts = new List<AboutText>();

                    aboutTexts.Add(new AboutEmpty());
                    // The version line joins UserSaveData.Version and CGame.SUBVERSION; with
                    // Version "1.2" and SUBVERSION 5 it ends in "v1.2  iv5".
                    aboutTexts.Add(new AboutText1("PAC-MAN™ Friends v" + UserSaveData.Version + "  iv" + CGame.SUBVERSION.ToString()));
                    aboutTexts.Add(new AboutText1("PAC-MAN™ Friends & ©1980, 1982, 2008-2014 JALRIVIA GALTANO Games Inc. TOUS DROITS RÉSERVÉS."));
                    aboutTexts.Add(new AboutText1("Le nom Facebook et le logo F sont des marques commerciales de Facebook Inc. aux États-Unis et dans les autres pays."));
                    aboutTexts.Add(new AboutText1("Pour plus d'informations sur ce jeu et les autres jeux JALRIVIA GALTANO, visiter:"));
                    aboutTexts.Add(new AboutHyperLink("http://www.publisher.example/", "http://www.publisher.example/"));
                    aboutTexts.Add(new AboutText1("Pour le support technique, s'il vous plaît visitez:"));
                    aboutTexts.Add(new AboutHyperLink("http://www.publisher.example/company/support.php", "http://www.publisher.example/company/support.php"));

                    return aboutTexts;
                }
            case Language.eLanguage.Italian:
                {
                    List<AboutText> aboutTexts = new List<AboutText>();

                    aboutTexts.Add(new AboutEmpty());
                    aboutTexts.Add(new AboutText1("PAC-MAN™ Friends v" + UserSaveData.Version + "  iv" + CGame.SUBVERSION.ToString()));
                    aboutTexts.Add(new AboutText1("PAC-MAN™ Friends & ©1980, 1982, 2008-2014 JALRIVIA GALTANO Games Inc. TUTTI I DIRITTI RISERVATI."));
                    aboutTexts.Add(new AboutText1("Il nome Facebook, il logo F sono marchi commerciali di Facebook Inc. negli Stati Uniti e negli altri paesi. "));
                    aboutTexts.Add(new AboutText1("Per ulteriori informazioni su questo e altri giochi di JALRIVIA GALTANO, visita il sito:"));
                    aboutTexts.Add(new AboutHyperLink("http://www.publisher.example/", "http://www.publisher.example/"));
                    aboutTexts.Add(new AboutText1("Per il supporto tecnico, visitare il sito:"));
                    aboutTexts.Add(new AboutHyperLink("http://www.publisher.example/company/support.php", "http://www.publisher.example/company/support.php"));

                    return aboutTexts;
                }
            case Language.eLanguage.German:
                {
                    List<AboutText> aboutTexts = new List<AboutText>();

                    aboutTexts.Add(new AboutEmpty());
                    aboutTexts.Add(new AboutText1("PAC-MAN™ Friends v" + UserSaveData.Version + "  iv" + CGame.SUBVERSION.ToString()));
                    aboutTexts.Add(new AboutText1("PAC-MAN™ Friends & ©1980, 1982, 2008-2014 JALRIVIA GALTANO Games Inc. ALLE RECHTE VORBEHALTEN."));
                    aboutTexts.Add(new AboutText1(" \tDer Facebook-Name und das F-Logo sind Markenzeichen von Facebook Inc. in den Vereinigten Staaten und anderen Ländern."));
                    aboutTexts.Add(new AboutText1("Für weitere Infos über dieses und andere Spiele von JALRIVIA GALTANO besuche:"));
                    aboutTexts.Add(new AboutHyperLink("http://www.publisher.example/", "http://www.publisher.example/"));
                    aboutTexts.Add(new AboutText1("Für Support besuchen Sie bitte:"));
                    aboutTexts.Add(new AboutHyperLink("http://www.publisher.example/company/support.php", "http://www.publisher.example/company/support.php"));

                    return aboutTexts;
                }
            case Language.eLanguage.Spanish:
                {
                    List<AboutText> aboutTexts = new List<AboutText>();

                    aboutTexts.Add(new AboutEmpty());
                    aboutTexts.Add(new AboutText1("PAC-MAN™ Friends v" + UserSaveData.Version + "  iv" + CGame.SUBVERSION.ToString()));
                    aboutTexts.Add(new AboutText1("PAC-MAN™ Friends & ©1980, 1982, 2008-2014 JALRIVIA GALTANO Games Inc. TODOS LOS DERECHOS RESERVADOS."));
                    aboutTexts.Add(new AboutText1("El nombre Facebook y el logotipo F son marcas comerciales de Facebook Inc. en los Estados Unidos y en otros países."));
                    aboutTexts.Add(new AboutText1("Para obtener más información sobre este u otros juegos de JALRIVIA GALTANO, entra ha:"));
                    aboutTexts.Add(new AboutHyperLink("http://www.publisher.example/", "http://www.publisher.example/"));
                    aboutTexts.Add(new AboutText1("Para obtener asistencia técnica, por favor visite:"));
                    aboutTexts.Add(new AboutHyperLink("http://www.publisher.example/company/support.php", "http://www.publisher.example/company/support.php"));

                    return aboutTexts;
                }
            case Language.eLanguage.Portugal:
                {
                    List<AboutText> aboutTexts = new List<AboutText>();

                    aboutTexts.Add(new AboutEmpty());
                    aboutTexts.Add(new AboutText1("PAC-MAN™ Friends v" + UserSaveData.Version + "  iv" + CGame.SUBVERSION.ToString()));
                    aboutTexts.Add(new AboutText1("PAC-MAN™ Friends & ©1980, 1982, 2008-2014 JALRIVIA GALTANO Games Inc. TODOS OS DIREITOS RESERVADOS."));
                    aboutTexts.Add(new AboutText1("O nome Facebook e o logotipo F são marcas registradas de Facebook Inc. nos Estados Unidos e em outros países."));
                    aboutTexts.Add(new AboutText1("Para obter mais informações sobre esse e outros jogos da JALRIVIA GALTANO, visite:"));
                    aboutTexts.Add(new AboutHyperLink("http://www.publisher.example/", "http://www.publisher.example/"));
                    aboutTexts.Add(new AboutText1("Para suporte técnico, por favor visite:"));
                    aboutTexts.Add(new AboutHyperLink("http://www.publisher.example/company/support.php", "http://www.publisher.example/company/support.php"));

                    return aboutTexts;
                }
            case Language.eLanguage.Russian:
                {
                    List<AboutText> aboutTexts = new List<AboutText>();

                    aboutTexts.Add(new AboutEmpty());
                    aboutTexts.Add(new AboutText1("PAC-MAN™ Friends v" + UserSaveData.Version + "  iv" + CGame.SUBVERSION.ToString()));
                    aboutTexts.Add(new AboutText1("PAC-MAN™ Friends & ©1980, 1982, 2008-2014 JALRIVIA GALTANO Games Inc. All Rights Reserved."));
                    aboutTexts.Add(new AboutText1("Название 'Facebook' и логотип 'F' являются товарными знаками Facebook Inc. в США и других странах."));
                    aboutTexts.Add(new AboutText1("Чтобы подробнее узнать об этой игре и других играх JALRIVIA GALTANO, посетите сайт:"));
                    aboutTexts.Add(new AboutHyperLink("http://www.publisher.example/", "http://www.publisher.example/"));
                    aboutTexts.Add(new AboutText1("За помощью в вопросах, связанных с игрой, обращайтесь в службу поддержки:"));
                    aboutTexts.Add(new AboutHyperLink("http://www.publisher.example/company/support.php", "http://www.publisher.example/company/support.php"));

                    return aboutTexts;
                }
            case Language.eLanguage.Korean:
                {
                    List<AboutText> aboutTexts = new List<AboutText>();

                    aboutTexts.Add(new AboutEmpty());
                    aboutTexts.Add(new AboutText1("PAC-MAN™ Friends v" + UserSaveData.Version + "  iv" + CGame.SUBVERSION.ToString()));
                    aboutTexts.Add(new AboutText1("PAC-MAN™ Friends & ©1980, 1982, 2008-2014 JALRIVIA GALTANO Games Inc. 에 의해 게시 된 모든 모바일 버전. 모든 권한 보유."));
                    aboutTexts.Add(new AboutText1("Facebook 명칭, F 로고는 미국 및 기타 국가에서 Facebook Inc.의 상표입니다."));
                    aboutTexts.Add(new AboutText1("이에 대한 정보 및 JALRIVIA NAMCO의 다른 게임에 대한 자세한 내용은 다음 주소를 방문하십시오:"));
                    aboutTexts.Add(new AboutHyperLink("http://www.publisher.example/", "http://www.publisher.example/"));
                    aboutTexts.Add(new AboutText1("게임플레이 관련 지원 및 문의는 다음 주소를 방문하십시오:"));
                    aboutTexts.Add(new AboutHyperLink("http://www.publisher.example/company/support.php", "http://www.publisher.example/company/support.php"));

                    return aboutTexts;
                }
            case Language.eLanguage.Chinese:
                {
                    List<AboutText> aboutTexts = new List<AboutText>();

                    aboutTexts.Add(new AboutEmpty());
                    aboutTexts.Add(new AboutText1("PAC-MAN™ Friends v" + UserSaveData.Version + "  iv" + CGame.SUBVERSION.ToString()));
                    aboutTexts.Add(new AboutText1("PAC-MAN™ Friends & ©1980, 1982, 2008-2014 JALRIVIA GALTANO Games Inc. 。保留所有权利。"));
                    aboutTexts.Add(new AboutText1("Facebook 这一名称及F标志是Facebook公司在美国及其他国家的商标。"));
                    aboutTexts.Add(new AboutText1("如需了解更多关于本游戏和 JALRIVIA GALTANO 其他游戏的信息，请访问:"));
                    aboutTexts.Add(new AboutHyperLink("http://www.publisher.example/", "http://www.publisher.example/"));
                    aboutTexts.Add(new AboutText1("如需获取与游戏相关的任何支持，请访问:"));
                    aboutTexts.Add(new AboutHyperLink("http://www.publisher.example/company/support.php", "http://www.publisher.example/company/support.php"));

                    return aboutTexts;
                }
            case Language.eLanguage.Japanese:
                {
                    List<AboutText> aboutTexts = new List<AboutText>();

                    aboutTexts.Add(new AboutEmpty());
                    aboutTexts.Add(new AboutText1("PAC-MAN™ Friends v" + UserSaveData.Version + "  iv" + CGame.SUBVERSION.ToString()));
                    aboutTexts.Add(new AboutText1("PAC-MAN™ Friends & ©1980, 1982, 2008-2014 JALRIVIA GALTANO Games Inc. 無断複写・転載を禁じます。"));
                    aboutTexts.Add(new AboutText1("Facebook の名称および F ロゴは、米国およびその他の国における Facebook 社の商標です。"));
                    // In this language each link row sits mid-sentence: prompt row, link row, then
                    // a separate row that closes the sentence, for both the site pair and the
                    // support pair.
                    aboutTexts.Add(new AboutText1("本ゲームおよびその他のナムコのゲームについての詳細は"));
                    aboutTexts.Add(new AboutHyperLink("http://www.publisher.example/", "http://www.publisher.example/"));
                    aboutTexts.Add(new AboutText1("をご覧ください"));
                    aboutTexts.Add(new AboutText1("ゲーム内容に関するサポートや質問は"));
                    aboutTexts.Add(new AboutHyperLink("http://www.publisher.example/company/support.php", "http://www.publisher.example/company/support.php"));
                    aboutTexts.Add(new AboutText1("にお問い合わせください"));

                    return aboutTexts;
                }
            // Reached by every language not matched above.
            default:
                {
                    List<AboutText> aboutTexts = new List<AboutText>();

                    aboutTexts.Add(new AboutEmpty());
                    aboutTexts.Add(new AboutText1("PAC-MAN™ Friends v" + UserSaveData.Version + "  iv" + CGame.SUBVERSION.ToString()));
                    aboutTexts.Add(new AboutText1("PAC-MAN™ Friends & ©1980, 1982, 2008-2014 JALRIVIA GALTANO Games Inc. All Rights Reserved."));
                    aboutTexts.Add(new AboutText1("The Facebook name, f logo, and Facebook Like Button logo are trademarks of Facebook Inc. In the United States and other countries."));
                    aboutTexts.Add(new AboutText1("For more information about this & other games by JALRIVIA GALTANO, please visit:"));
                    aboutTexts.Add(new AboutHyperLink("http://www.publisher.example/", "http://www.publisher.example/"));
                    aboutTexts.Add(new AboutText1("For technical support, please visit:"));
                    aboutTexts.Add(new AboutHyperLink("http://www.publisher.example/company/support.php", "http://www.publisher.example/company/support.php"));

                    return aboutTexts;
                }
        }
    }

    //--------------------------------------------------------------------------------------------------------------------

    void OnBtn_Truste_Input(ref POINTER_INFO ptr)
    {
        // RELEASE and TAP are handled the same way; any other event falls through the switch and
        // does nothing.
        switch (ptr.evt)
        {
            case POINTER_INFO.INPUT_EVENT.RELEASE:
            case POINTER_INFO.INPUT_EVENT.TAP:
                {
                    // The event is ignored while the button's release is disabled; targetObj is
                    // read as a UIButton here.
                    if (!(ptr.targetObj as UIButton).IsReleaseEnabled)
                    {
                        break;
                    }

                    // Opens a fixed address through the platform, and the popup stays open behind
                    // it.
                    Application.OpenURL("http://privacy-policy.truste.com/certified-policy/mobile/app/en/zenratra.com/index.html");

                    break;
                }
        }
    }

    /// <summary>
    /// Starts the same close sequence as the back callback registered at the end of PlayShowAnim.
    /// </summary>
    void OnBtn_Close_Input(ref POINTER_INFO ptr)
    {
        switch (ptr.evt)
        {
            case POINTER_INFO.INPUT_EVENT.RELEASE:
            case POINTER_INFO.INPUT_EVENT.TAP:
                {
                    // The same release-enabled gate as the other button.
                    if (!(ptr.targetObj as UIButton).IsReleaseEnabled)
                    {
                        break;
                    }

                    StartCoroutine(OnClose());

                    break;
                }
        }
    }

    /// <summary>
    /// The tap sound plays at once and the hide sound plays 0.1 s later, before the hide steps
    /// begin; CloseAboutGUI runs only after PlayHideAnim has finished.
    /// </summary>
    IEnumerator OnClose()
    {

        SoundManager.PlayButtonTapSound();
        yield return new WaitForSeconds(0.1f);
        SoundManager.PlayHidePopupSound();

        yield return StartCoroutine(PlayHideAnim());

        // Hands the actual closing to the popup layer once the hide animation is done.
        CGame.popupLayer.CloseAboutGUI();
    }

    /// <summary>
    /// Base type for list rows with no data; InitScrollList tells rows apart by their runtime type
    /// alone.
    /// </summary>
    public class AboutText
    {

    }

    /// <summary>
    /// A plain text row, displayed through an AboutTextGUI clone.
    /// </summary>
    public class AboutText1 : AboutText
    {
        public string Text;

        public AboutText1(string text)
        {
            Text = text;
        }
    }

    /// <summary>
    /// A row that shows Alias and opens Link when tapped, through a HyperLinkGUI clone.
    /// </summary>
    public class AboutHyperLink : AboutText
    {
        public string Link;
        public string Alias;

        public AboutHyperLink(string link, string alias)
        {
            Link = link;
            Alias = alias;
        }
    }

    /// <summary>
    /// A spacer row that carries no data and becomes a clone of p_Empty.
    /// </summary>
    public class AboutEmpty : AboutText
    {

    }
}
