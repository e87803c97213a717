/*
 * Runs the setup screen where the player picks which weapon, secondary, helmet and body sprites
 * from GameSettings are in use and how each may be used, before the game loads Overmap. Awake
 * builds separate CursorMenu objects: one for the intro message, one for the main button grid, one
 * for a four-row action panel and one tile grid per sprite category. Update feeds input to just
 * one of them, chosen by activeMenu and actionMenuActive. SelectMenu moves between the main grid
 * and a category, growing that category's container from two tile rows to four and back. Each tile
 * pairs a display Transform with its GameSettings.SpriteStruct, and the Click_Action methods
 * change the selected struct and then redraw the tile, the panel and the in-use counts. The nested
 * struct reaches back through the static instance, so Awake must have run before any tile is drawn
 * or selected.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class NewGameSettings : MonoBehaviour
{
    /// <summary>
    /// Prefab cloned once per sprite entry by CreateSpriteStructDisplay. It needs Sprite,
    /// SpawnAsFriendly, SpawnAsEnemy, UseCountMax, Name, Border, WorkshopIcon and Background
    /// children, because SpriteStructTransform looks them up by name.
    /// </summary>
    public Transform NewGameSettings_SpriteStructSingle;

    /// <summary>
    /// Off (_0) and on (_1) icons that SpriteStructTransform.Update picks between from canUseEnemy
    /// and canUseFriendly.
    /// </summary>
    public Sprite spawnAsEnemy_0;
    public Sprite spawnAsEnemy_1;
    public Sprite spawnAsFriendly_0;
    public Sprite spawnAsFriendly_1;


    /// <summary>
    /// Starts on the intro message, so Update drives only introMessageMenu until Click_Customize
    /// switches to Main.
    /// </summary>
    private Menu activeMenu = Menu.IntroMessage;

    private Transform weaponContainer;
    private Transform secondaryContainer;
    private Transform helmetContainer;
    private Transform bodyContainer;

    /// <summary>
    /// SelectMenu rewrites these masks' position and size to switch a category between its two-row
    /// place in the main grid and the four-row expanded view.
    /// </summary>
    private RectTransform weaponContainerMask;
    private RectTransform secondaryContainerMask;
    private RectTransform helmetContainerMask;
    private RectTransform bodyContainerMask;

    /// <summary>
    /// Main grid of buttons and category containers. The per-category menus are rebuilt by
    /// ReorganizeContainer whenever the row count changes, which is why they are passed around by
    /// ref.
    /// </summary>
    private CursorMenu cursorMenu;
    private CursorMenu weaponCursorMenu;
    private CursorMenu secondaryCursorMenu;
    private CursorMenu helmetCursorMenu;
    private CursorMenu bodyCursorMenu;
    private CursorMenu actionsCursorMenu;
    private CursorMenu introMessageMenu;

    /// <summary>
    /// One entry per sprite of the category, in reverse GameSettings array order; the list order is
    /// also the tile order in the grid.
    /// </summary>
    private List<SpriteStructTransform> weaponSpriteStructTransformList;
    private List<SpriteStructTransform> secondarySpriteStructTransformList;
    private List<SpriteStructTransform> helmetSpriteStructTransformList;
    private List<SpriteStructTransform> bodySpriteStructTransformList;

    /// <summary>
    /// Tile whose settings the action panel shows and the Click_Action methods change; set by
    /// ShowActionMenu.
    /// </summary>
    private SpriteStructTransform selectedSpriteStructTransform;
    /// <summary>
    /// Inside a category, true sends input to actionsCursorMenu and false sends it to that
    /// category's tile grid.
    /// </summary>
    private bool actionMenuActive;

    /// <summary>
    /// Set in Awake and read by SpriteStructTransform, which has no other way to reach the icon
    /// sprites or ShowActionMenu.
    /// </summary>
    private static NewGameSettings instance;
    private MyUtils.DelVoid onChangeLanguage;


    /// <summary>
    /// Static, so another screen can set them before this one loads, and they keep their values
    /// across scene loads. Awake applies them after clearing every selection.
    /// </summary>
    public static bool preSelect_Defaults = true;
    public static bool preSelect_Workshop = true;

    /// <summary>
    /// Builds everything in an order the later steps depend on: texts and the language hook, then
    /// GameSettings.Init, the fixed CursorMenus, the tile containers, and only then the starting
    /// selection. The selection comes last because the Click handlers redraw tile lists that
    /// SetupContainer creates.
    /// </summary>
    void Awake()
    {
        // This screen needs state that the main menu sets up. If it is opened first, the code
        // loads another scene, skips all the setup below and disables itself, so Update never runs
        // on a screen that was not initialised.
        if (!MainMenuHandler.alreadyInit)
        {
            Loader.Load("ControllerRecommended");
            enabled = false;
            return;
        }

        Debug.Log("NewGameSettings.Awake();");
        // Must be set before SetupContainer, because drawing or selecting a tile goes through
        // NewGameSettings.instance.
        instance = this;

        // Kept in a field so OnDestroy can remove this same delegate from
        // Localization.onChangeLanguage. It is also run once right away to fill in the texts in
        // the current language.
        onChangeLanguage = delegate ()
        {
            transform.Find("Label_Title").GetComponent<Text>().text = Localization.GetString(Localization.Key.NewGameSettings).ToUpper();

            transform.Find("BtnAll").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.All).ToUpper();
            transform.Find("BtnWorkshop").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.BrowseWorkshop).ToUpper();
            transform.Find("BtnOnlyDefaults").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.OnlyDefaults).ToUpper();
            transform.Find("BtnNone").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.None).ToUpper();

            transform.Find("BtnNewGame").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Menu_NewGame).ToUpper();
            transform.Find("BtnBack").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Back).ToUpper();

            transform.Find("IntroMessage").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.HereYouCanCustomize);
            transform.Find("IntroMessage").Find("BtnCustomize").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Customize).ToUpper();
            transform.Find("IntroMessage").Find("BtnUseDefaults").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.UseDefaults).ToUpper();

            transform.Find("ActionMenu").Find("Use").Find("Label").GetComponent<Text>().text = Localization.GetString(Localization.Key.Use).ToUpper();
            transform.Find("ActionMenu").Find("Friendly").Find("Label").GetComponent<Text>().text = Localization.GetString(Localization.Key.Friendly).ToUpper();
            transform.Find("ActionMenu").Find("Enemy").Find("Label").GetComponent<Text>().text = Localization.GetString(Localization.Key.Enemy).ToUpper();
            transform.Find("ActionMenu").Find("UseCountMax").Find("Label").GetComponent<Text>().text = Localization.GetString(Localization.Key.MaxUses).ToUpper();

            transform.Find("ActionMenu").Find("Controls_Activate").Find("Label_ToggleUse").GetComponent<Text>().text = Localization.GetString(Localization.Key.ToggleUse).ToUpper();
            transform.Find("ActionMenu").Find("Controls_Activate").Find("Label_ActivateSubMenu").GetComponent<Text>().text = Localization.GetString(Localization.Key.ActivateMenu).ToUpper();
            transform.Find("ActionMenu").Find("Controls_Activate").Find("Label_ToggleTeam").GetComponent<Text>().text = Localization.GetString(Localization.Key.ToggleTeam).ToUpper();
            transform.Find("ActionMenu").Find("Controls_Activate").Find("Label_Back").GetComponent<Text>().text = Localization.GetString(Localization.Key.Back).ToUpper();

            transform.Find("ActionMenu").Find("Controls_Toggle").Find("Label_Toggle").GetComponent<Text>().text = Localization.GetString(Localization.Key.ToggleUse).ToUpper();
            transform.Find("ActionMenu").Find("Controls_Toggle").Find("Label_Back").GetComponent<Text>().text = Localization.GetString(Localization.Key.Back).ToUpper();

            transform.Find("ActionMenu").Find("Controls_IncreaseDecrease").Find("Label_Increase").GetComponent<Text>().text = Localization.GetString(Localization.Key.Increase).ToUpper();
            transform.Find("ActionMenu").Find("Controls_IncreaseDecrease").Find("Label_Decrease").GetComponent<Text>().text = Localization.GetString(Localization.Key.Decrease).ToUpper();
            transform.Find("ActionMenu").Find("Controls_IncreaseDecrease").Find("Label_Back").GetComponent<Text>().text = Localization.GetString(Localization.Key.Back).ToUpper();
        };
        onChangeLanguage();
        Localization.onChangeLanguage += onChangeLanguage;

        // Must run before RefreshLabelAmounts and SetupContainer, which both read
        // GameSettings.GetSpriteArr.
        GameSettings.Init();

        // The numbers after each index name other entries of this same menu by index, with -1
        // where there is none. They link the ten entries into one grid, with the four category
        // containers at indices 5 to 8.
        cursorMenu = new CursorMenu();
        cursorMenu.AddCursorAction(0, 8, -1, 1, -1,
            SetBackgroundVisibility("BtnNewGame", false),
            SetBackgroundVisibility("BtnNewGame", true),
            Click_NewGame);
        cursorMenu.AddCursorAction(1, 7, -1, -1, 0,
            SetBackgroundVisibility("BtnBack", false),
            SetBackgroundVisibility("BtnBack", true),
            Click_Back);
        cursorMenu.AddCursorAction(2, -1, 5, 9, 3,
            SetBackgroundVisibility("BtnAll", false),
            SetBackgroundVisibility("BtnAll", true),
            Click_All);
        cursorMenu.AddCursorAction(3, -1, 6, 2, 4,
            SetBackgroundVisibility("BtnOnlyDefaults", false),
            SetBackgroundVisibility("BtnOnlyDefaults", true),
            Click_OnlyDefaults);
        cursorMenu.AddCursorAction(4, -1, 6, 3, -1,
            SetBackgroundVisibility("BtnWorkshop", false),
            SetBackgroundVisibility("BtnWorkshop", true),
            Click_Workshop);
        cursorMenu.AddCursorAction(5, 9, 7, -1, 6,
            SetBackgroundVisibility("WeaponContainer_Mask", false),
            SetBackgroundVisibility("WeaponContainer_Mask", true),
            Click_Weapon);
        cursorMenu.AddCursorAction(6, 3, 8, 5, -1,
            SetBackgroundVisibility("SecondaryContainer_Mask", false),
            SetBackgroundVisibility("SecondaryContainer_Mask", true),
            Click_Secondary);
        cursorMenu.AddCursorAction(7, 5, 1, -1, 8,
            SetBackgroundVisibility("HelmetContainer_Mask", false),
            SetBackgroundVisibility("HelmetContainer_Mask", true),
            Click_Helmet);
        cursorMenu.AddCursorAction(8, 6, 0, 7, -1,
            SetBackgroundVisibility("BodyContainer_Mask", false),
            SetBackgroundVisibility("BodyContainer_Mask", true),
            Click_Body);
        cursorMenu.AddCursorAction(9, -1, 5, -1, 2,
            SetBackgroundVisibility("BtnNone", false),
            SetBackgroundVisibility("BtnNone", true),
            Click_None);
        cursorMenu.SetupDirections();
        cursorMenu.SelectFirstAction();


        // The intro panel is switched on whatever its state in the scene, so each visit starts
        // with the choice between defaults and customising. In New Game Plus, Click_Customize
        // hides it again at the end of Awake.
        transform.Find("IntroMessage").gameObject.SetActive(true);
        introMessageMenu = new CursorMenu();
        introMessageMenu.AddCursorAction(0, -1, -1, 1, -1,
            SetBackgroundVisibility(transform.Find("IntroMessage").Find("BtnUseDefaults"), false),
            SetBackgroundVisibility(transform.Find("IntroMessage").Find("BtnUseDefaults"), true),
            Click_UseDefaults);
        introMessageMenu.AddCursorAction(1, -1, -1, -1, 0,
            SetBackgroundVisibility(transform.Find("IntroMessage").Find("BtnCustomize"), false),
            SetBackgroundVisibility(transform.Find("IntroMessage").Find("BtnCustomize"), true),
            Click_Customize);
        introMessageMenu.SetupDirections();
        introMessageMenu.SelectFirstAction();




        // Use (0) and UseCountMax (3) name each other, so the four rows form a loop. Each select
        // delegate also swaps the hint panel: Toggle for the yes/no rows and IncreaseDecrease for
        // the count row.
        actionsCursorMenu = new CursorMenu();
        Transform actionMenu = transform.Find("ActionMenu");
        actionsCursorMenu.AddCursorAction(0, 3, 1, -1, -1,
            SetBackgroundVisibility(actionMenu.Find("Use"), false), delegate ()
            {
                actionMenu.Find("Use").Find("Background").gameObject.SetActive(true);
                ShowActionMenuControls("Toggle");
            },
            Click_Action_Use);
        actionsCursorMenu.AddCursorAction(1, 0, 2, -1, -1,
            SetBackgroundVisibility(actionMenu.Find("Friendly"), false), delegate ()
            {
                actionMenu.Find("Friendly").Find("Background").gameObject.SetActive(true);
                ShowActionMenuControls("Toggle");
            },
            Click_Action_Friendly);
        actionsCursorMenu.AddCursorAction(2, 1, 3, -1, -1,
            SetBackgroundVisibility(actionMenu.Find("Enemy"), false), delegate ()
            {
                actionMenu.Find("Enemy").Find("Background").gameObject.SetActive(true);
                ShowActionMenuControls("Toggle");
            },
            Click_Action_Enemy);
        actionsCursorMenu.AddCursorAction(3, 2, 0, -1, -1,
            SetBackgroundVisibility(actionMenu.Find("UseCountMax"), false), delegate ()
            {
                actionMenu.Find("UseCountMax").Find("Background").gameObject.SetActive(true);
                ShowActionMenuControls("IncreaseDecrease");
            },
            Click_Action_UseCountMax, Click_Action_UseCountMaxDecrease);
        actionsCursorMenu.SetupDirections();
        actionsCursorMenu.SelectFirstAction();



        RefreshLabelAmounts();


        weaponContainerMask = transform.Find("WeaponContainer_Mask").GetComponent<RectTransform>();
        secondaryContainerMask = transform.Find("SecondaryContainer_Mask").GetComponent<RectTransform>();
        helmetContainerMask = transform.Find("HelmetContainer_Mask").GetComponent<RectTransform>();
        bodyContainerMask = transform.Find("BodyContainer_Mask").GetComponent<RectTransform>();


        // Each call replaces the menu and list fields through ref. Helmet and body use the _Down
        // sprite types, the same ones RefreshLabelAmounts counts.
        SetupContainer(ref weaponCursorMenu, ref weaponSpriteStructTransformList, transform.Find("WeaponContainer_Mask").Find("Container"), GameSettings.SpriteType.Weapon);
        SetupContainer(ref secondaryCursorMenu, ref secondarySpriteStructTransformList, transform.Find("SecondaryContainer_Mask").Find("Container"), GameSettings.SpriteType.Secondary);
        SetupContainer(ref helmetCursorMenu, ref helmetSpriteStructTransformList, transform.Find("HelmetContainer_Mask").Find("Container"), GameSettings.SpriteType.Helmet_Down);
        SetupContainer(ref bodyCursorMenu, ref bodySpriteStructTransformList, transform.Find("BodyContainer_Mask").Find("Container"), GameSettings.SpriteType.Body_Down);



        // Tile select delegates call ShowActionMenu, which turns the ActionMenu object on; it is
        // hidden here so the main screen starts without it.
        HideActionMenu();

        UpdateAllSpriteStructTransforms();

        // Clears every in-use flag first, then applies each enabled preset, with Click_All last.
        // Each of these calls also redraws the tiles and counts.
        Click_None();

        if (preSelect_Defaults)
        {
            Click_OnlyDefaults();
        }
        if (preSelect_Workshop)
        {
            Click_All();
        }


        // New Game Plus skips the intro choice and goes straight to the main grid.
        if (GameState.IsGameMode_NewGamePlus())
        {
            Click_Customize();
        }
    }

    /// <summary>
    /// Writes each category label as its title plus in-use count over total, e.g. "WEAPON (3/12)"
    /// when three of twelve weapon sprites are in use. It must be called again after any change to
    /// an inUse flag.
    /// </summary>
    private void RefreshLabelAmounts()
    {
        transform.Find("Label_Weapon").GetComponent<Text>().text = Localization.GetString(Localization.Key.Weapon).ToUpper() + " (" + GameSettings.GetAmountInUse(GameSettings.SpriteType.Weapon) + "/" + GameSettings.GetSpriteArr(GameSettings.SpriteType.Weapon).Length + ")";
        transform.Find("Label_Secondary").GetComponent<Text>().text = Localization.GetString(Localization.Key.Secondary).ToUpper() + " (" + GameSettings.GetAmountInUse(GameSettings.SpriteType.Secondary) + "/" + GameSettings.GetSpriteArr(GameSettings.SpriteType.Secondary).Length + ")";
        transform.Find("Label_Helmet").GetComponent<Text>().text = Localization.GetString(Localization.Key.Helmet).ToUpper() + " (" + GameSettings.GetAmountInUse(GameSettings.SpriteType.Helmet_Down) + "/" + GameSettings.GetSpriteArr(GameSettings.SpriteType.Helmet_Down).Length + ")";
        transform.Find("Label_Body").GetComponent<Text>().text = Localization.GetString(Localization.Key.Armor).ToUpper() + " (" + GameSettings.GetAmountInUse(GameSettings.SpriteType.Body_Down) + "/" + GameSettings.GetSpriteArr(GameSettings.SpriteType.Body_Down).Length + ")";
    }

    /// <summary>
    /// Destroys the old tiles, creates one tile per sprite and builds a two-row grid for them.
    /// Tiles are created at (0, 0) and not drawn here; ReorganizeContainer places them and
    /// UpdateAllSpriteStructTransforms fills them in.
    /// </summary>
    private void SetupContainer(ref CursorMenu cursorMenu, ref List<SpriteStructTransform> spriteStructTransformList, Transform container, GameSettings.SpriteType spriteType)
    {
        MyUtils.DestroyChildren(container);
        spriteStructTransformList = new List<SpriteStructTransform>();

        GameSettings.SpriteStruct[] spriteArr = GameSettings.GetSpriteArr(spriteType);

        //Backwards
        for (int i = spriteArr.Length - 1; i >= 0; i--)
        {
            // Walking from the end makes the last array entry the first tile, at column 0, row 0.
            // For example, with three sprites the list holds entries 2, 1, 0.
            GameSettings.SpriteStruct spriteStruct = spriteArr[i];
            SpriteStructTransform spriteStructTransform = new SpriteStructTransform(CreateSpriteStructDisplay(spriteStruct, container, 0, 0), spriteStruct);
            spriteStructTransformList.Add(spriteStructTransform);
        }

        ReorganizeContainer(ref cursorMenu, spriteStructTransformList, 2);
        // ReorganizeContainer ends by selecting the first tile; this removes that highlight so no
        // tile looks selected while the main grid has the cursor.
        cursorMenu.TriggerDeselectFunc();
    }
    /// <summary>
    /// Lays the tiles out column by column, maxRows tall and 84 units apart, and makes a new
    /// CursorMenu whose left, right, up and down links follow that layout. Any old menu is
    /// deselected first and then replaced through the ref parameter.
    /// </summary>
    private void ReorganizeContainer(ref CursorMenu cursorMenu, List<SpriteStructTransform> spriteStructTransformList, int maxRows)
    {
        if (cursorMenu != null)
        {
            cursorMenu.TriggerDeselectFunc();
        }

        cursorMenu = new CursorMenu();

        // Indexed [column, row]. It holds 100 columns, so the list must fit in 100 × maxRows
        // cells: 200 tiles at two rows, 400 at four.
        CursorMenu.Single[,] order = new CursorMenu.Single[100, maxRows];

        int row = 0;
        int col = 0;
        foreach (SpriteStructTransform spriteStructTransform in spriteStructTransformList)
        {
            // Example with maxRows 2: the fifth tile has row 0, col 2 and sits at (168, 0); the
            // sixth has row 1, col 2 and sits at (168, -84).
            spriteStructTransform.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(84 * col, -84 * row);

            // col keeps changing as the loop runs, so it is copied for the select delegate.
            // Without the copy, every tile would scroll as if it were in the last column.
            int tmpCol = col;
            SpriteStructTransform tmpSpriteStructTransform = spriteStructTransform;
            // Each tile gets deselect, select and click handlers, plus Click_Action_Use and
            // Click_Action_ToggleTeam. The Controls_Activate hints label Menu_Action_1 as toggle
            // use and Menu_Action_2 as toggle team.
            order[col, row] = cursorMenu.AddCursorAction(
                 spriteStructTransform.OnDeselect,
                 delegate ()
                 {
                     // Shifts the whole container so far-right tiles move left: columns 0 to 9
                     // leave it at the origin, while selecting column 12 moves it by -84 × 2 =
                     // -168.
                     if (tmpCol >= 10)
                     {
                         tmpSpriteStructTransform.transform.parent.GetComponent<RectTransform>().anchoredPosition = new Vector2(-84 * (tmpCol - 10), 0);
                     }
                     else
                     {
                         tmpSpriteStructTransform.transform.parent.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
                     }

                     tmpSpriteStructTransform.OnSelect();
                 },
                 spriteStructTransform.OnClick,
                 Click_Action_Use,
                 Click_Action_ToggleTeam);

            // The rows fill first: after maxRows tiles, the next tile starts a new column at row
            // 0.
            row++;
            if (row >= maxRows)
            {
                row = 0;
                col++;
            }
        }

        // Links each filled cell to its right and lower neighbours and sets the reverse links on
        // them. i stops one short of the last column so i + 1 stays in range, and the last row
        // gets no down link. Empty cells are null and skipped, so edges do not wrap: with five
        // tiles in two rows, the tile at column 1, row 1 has no right neighbour.
        for (int i = 0; i < order.GetLength(0) - 1; i++)
        {
            for (int j = 0; j < order.GetLength(1); j++)
            {
                CursorMenu.Single cursorMenu_Actions_Current = order[i, j];
                CursorMenu.Single cursorMenu_Actions_Right = order[(i + 1), j];
                CursorMenu.Single cursorMenu_Actions_Down = ((j + 1) < order.GetLength(1)) ? order[i, (j + 1)] : null;

                if (cursorMenu_Actions_Current != null)
                {
                    if (cursorMenu_Actions_Right != null)
                    {
                        cursorMenu_Actions_Current.rightIndex = cursorMenu_Actions_Right.index;
                        cursorMenu_Actions_Right.leftIndex = cursorMenu_Actions_Current.index;
                    }

                    if (cursorMenu_Actions_Down != null)
                    {
                        cursorMenu_Actions_Current.downIndex = cursorMenu_Actions_Down.index;
                        cursorMenu_Actions_Down.upIndex = cursorMenu_Actions_Current.index;
                    }
                }
            }
        }

        cursorMenu.SetupDirections();
        cursorMenu.SelectFirstAction();
    }

    /// <summary>
    /// Shows the current binding's icon beside each hint label; run by Start and then on every
    /// InputHandler.onChangeInput.
    /// </summary>
    private void OnChangeInput()
    {
        transform.Find("ActionMenu").Find("Controls_Activate").Find("Image_ToggleUse").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Menu_Action_1);
        transform.Find("ActionMenu").Find("Controls_Activate").Find("Image_ToggleTeam").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Menu_Action_2);
        transform.Find("ActionMenu").Find("Controls_Activate").Find("Image_ActivateSubMenu").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Menu_Select);
        transform.Find("ActionMenu").Find("Controls_Activate").Find("Image_Back").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Menu_Back);

        transform.Find("ActionMenu").Find("Controls_Toggle").Find("Image_Back").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Menu_Back);
        transform.Find("ActionMenu").Find("Controls_Toggle").Find("Image_Toggle").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Menu_Select);

        transform.Find("ActionMenu").Find("Controls_IncreaseDecrease").Find("Image_Back").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Menu_Back);
        transform.Find("ActionMenu").Find("Controls_IncreaseDecrease").Find("Image_Increase").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Menu_Select);
        transform.Find("ActionMenu").Find("Controls_IncreaseDecrease").Find("Image_Decrease").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Menu_Action_1);
    }

    /// <summary>
    /// When Awake disabled the component, Unity does not call Start, so on that path no input hook
    /// is added.
    /// </summary>
    void Start()
    {
        InputHandler.onChangeInput += OnChangeInput;
        OnChangeInput();
    }

    void OnDestroy()
    {
        Localization.onChangeLanguage -= onChangeLanguage;
    }

    /// <summary>
    /// The name is looked up each time the delegate runs, so the child must exist at that time, not
    /// when the delegate is built.
    /// </summary>
    private MyUtils.DelVoid SetBackgroundVisibility(string transformName, bool visibility)
    {
        return delegate ()
        {
            transform.Find(transformName).Find("Background").gameObject.SetActive(visibility);
        };
    }

    /// <summary>
    /// Holds the given Transform rather than a name, for buttons nested below IntroMessage or
    /// ActionMenu that a direct child lookup by name would not reach.
    /// </summary>
    private MyUtils.DelVoid SetBackgroundVisibility(Transform backgroundParent, bool visibility)
    {
        return delegate ()
        {
            backgroundParent.Find("Background").gameObject.SetActive(visibility);
        };
    }

    /// <summary>
    /// Replaces the current selection with the defaults and starts the game at once.
    /// </summary>
    private void Click_UseDefaults()
    {
        GameSettings.UseDefaults();
        GameSettings.PrepareNewGame();
        Loader.Load("Overmap");
    }

    private void Click_Customize()
    {
        transform.Find("IntroMessage").gameObject.SetActive(false);
        activeMenu = Menu.Main;
    }

    /// <summary>
    /// On invalid settings, deactivates this screen so its Update stops reading input while the
    /// dialog is open; the dialog callback reactivates it. error holds the message from
    /// AreGameSettingsValid.
    /// </summary>
    private void Click_NewGame()
    {
        string error;
        if (GameSettings.AreGameSettingsValid(out error))
        {
            GameSettings.PrepareNewGame();
            Loader.Load("Overmap");
        }
        else
        {
            gameObject.SetActive(false);
            Window_InfoDialog.Show(error, delegate ()
            {
                gameObject.SetActive(true);
            });
        }
    }
    private void Click_Back()
    {
        Loader.Load("MainMenu");
    }
    /// <summary>
    /// Each selection preset changes GameSettings and then redraws every tile and all four counts,
    /// since any category may have changed.
    /// </summary>
    private void Click_None()
    {
        GameSettings.ChangeInUse_SelectNone();
        UpdateAllSpriteStructTransforms();
        RefreshLabelAmounts();
    }
    private void Click_All()
    {
        GameSettings.ChangeInUse_SelectAll();
        UpdateAllSpriteStructTransforms();
        RefreshLabelAmounts();
    }
    private void Click_OnlyDefaults()
    {
        GameSettings.ChangeInUse_SelectDefaults();
        UpdateAllSpriteStructTransforms();
        RefreshLabelAmounts();
    }
    private void Click_Workshop()
    {
        // Opens the workshop page in the Steam overlay; no setting changes.
        Steamworks.SteamFriends.ActivateGameOverlayToWebPage("http://steamcommunity.com/app/597150/workshop/");
    }
    /// <summary>
    /// The four container entries of the main grid each open their category through SelectMenu.
    /// </summary>
    private void Click_Weapon()
    {
        SelectMenu(Menu.Weapon);
    }
    private void Click_Secondary()
    {
        SelectMenu(Menu.Secondary);
    }
    private void Click_Helmet()
    {
        SelectMenu(Menu.Helmet);
    }
    private void Click_Body()
    {
        SelectMenu(Menu.Body);
    }


    /// <summary>
    /// Flips inUse on the selected tile, then redraws the tile and panel. Unlike the team and count
    /// actions, this changes the in-use totals, so the labels are refreshed too.
    /// </summary>
    private void Click_Action_Use()
    {
        selectedSpriteStructTransform.spriteStruct.inUse = !selectedSpriteStructTransform.spriteStruct.inUse;
        selectedSpriteStructTransform.Update();
        UpdateActionMenu();
        RefreshLabelAmounts();
    }
    /// <summary>
    /// Cycles team permission, written with friendly as the first digit: 00 → 10, 10 → 01, 01 → 11,
    /// 11 → 10. After the first press the order is friendly only, enemy only, both, then friendly
    /// only again.
    /// </summary>
    private void Click_Action_ToggleTeam()
    {
        GameSettings.SpriteStruct spriteStruct = selectedSpriteStructTransform.spriteStruct;
        string combination = ((spriteStruct.canUseFriendly) ? "1" : "0") + ((spriteStruct.canUseEnemy) ? "1" : "0");
        switch (combination)
        {
            case "00":
                spriteStruct.canUseFriendly = true;
                spriteStruct.canUseEnemy = false;
                break;
            case "10":
                spriteStruct.canUseFriendly = false;
                spriteStruct.canUseEnemy = true;
                break;
            case "01":
                spriteStruct.canUseFriendly = true;
                spriteStruct.canUseEnemy = true;
                break;
            case "11":
                spriteStruct.canUseFriendly = true;
                spriteStruct.canUseEnemy = false;
                break;
        }
        selectedSpriteStructTransform.Update();
        UpdateActionMenu();
    }
    private void Click_Action_Friendly()
    {
        selectedSpriteStructTransform.spriteStruct.canUseFriendly = !selectedSpriteStructTransform.spriteStruct.canUseFriendly;
        selectedSpriteStructTransform.Update();
        UpdateActionMenu();
    }
    private void Click_Action_Enemy()
    {
        selectedSpriteStructTransform.spriteStruct.canUseEnemy = !selectedSpriteStructTransform.spriteStruct.canUseEnemy;
        selectedSpriteStructTransform.Update();
        UpdateActionMenu();
    }
    /// <summary>
    /// Raises the use limit by one. A limit of 0 shows as Infinite in the panel and as blank on the
    /// tile.
    /// </summary>
    private void Click_Action_UseCountMax()
    {
        selectedSpriteStructTransform.spriteStruct.useCountMax++;
        selectedSpriteStructTransform.Update();
        UpdateActionMenu();
    }
    /// <summary>
    /// Lowers the limit but keeps it at 0 or above: from 1 it becomes 0 (Infinite), and a press at
    /// 0 goes to -1, which is set back to 0.
    /// </summary>
    private void Click_Action_UseCountMaxDecrease()
    {
        selectedSpriteStructTransform.spriteStruct.useCountMax--;
        if (selectedSpriteStructTransform.spriteStruct.useCountMax < 0)
        {
            selectedSpriteStructTransform.spriteStruct.useCountMax = 0;
        }
        selectedSpriteStructTransform.Update();
        UpdateActionMenu();
    }

    /// <summary>
    /// Shows the panel for the tile and also sets whether the panel takes input; used by OnClick.
    /// </summary>
    private void ShowActionMenu(SpriteStructTransform spriteStructTransform, bool active)
    {
        ShowActionMenu(spriteStructTransform);
        SetActionMenuActive(active);
    }
    /// <summary>
    /// Shows the panel for a tile without changing where input goes. OnSelect uses it, so the panel
    /// follows the cursor as it moves over tiles.
    /// </summary>
    private void ShowActionMenu(SpriteStructTransform spriteStructTransform)
    {
        transform.Find("ActionMenu").gameObject.SetActive(true);
        selectedSpriteStructTransform = spriteStructTransform;
        UpdateActionMenu();
    }
    /// <summary>
    /// true gives input to the panel, starting at its first row. false removes the row highlight
    /// and brings back the Activate hints used while browsing tiles.
    /// </summary>
    private void SetActionMenuActive(bool set)
    {
        actionMenuActive = set;
        if (set)
        {
            actionsCursorMenu.SelectFirstAction();
        }
        else
        {
            actionsCursorMenu.TriggerDeselectFunc();
            ShowActionMenuControls("Activate");
        }
    }
    private void HideActionMenu()
    {
        transform.Find("ActionMenu").gameObject.SetActive(false);
    }
    /// <summary>
    /// name must be Activate, Toggle or IncreaseDecrease; any other value finds no child and the
    /// last step throws. Only the named hint panel stays visible.
    /// </summary>
    private void ShowActionMenuControls(string name)
    {
        Transform actionMenu = transform.Find("ActionMenu");
        actionMenu.Find("Controls_Activate").gameObject.SetActive(false);
        actionMenu.Find("Controls_Toggle").gameObject.SetActive(false);
        actionMenu.Find("Controls_IncreaseDecrease").gameObject.SetActive(false);
        actionMenu.Find("Controls_" + name).gameObject.SetActive(true);
    }
    /// <summary>
    /// Reads only the selected tile, so selectedSpriteStructTransform must be set first. A limit of
    /// 0 is shown as Infinite.
    /// </summary>
    private void UpdateActionMenu()
    {
        Transform actionMenu = transform.Find("ActionMenu");
        actionMenu.Find("Name").GetComponent<Text>().text = selectedSpriteStructTransform.spriteStruct.nameReadable;
        actionMenu.Find("Use").Find("Text").GetComponent<Text>().text = ((selectedSpriteStructTransform.spriteStruct.inUse) ? Localization.GetString(Localization.Key.Yes).ToUpper() : Localization.GetString(Localization.Key.No).ToUpper());
        actionMenu.Find("Friendly").Find("Text").GetComponent<Text>().text = ((selectedSpriteStructTransform.spriteStruct.canUseFriendly) ? Localization.GetString(Localization.Key.Yes).ToUpper() : Localization.GetString(Localization.Key.No).ToUpper());
        actionMenu.Find("Enemy").Find("Text").GetComponent<Text>().text = ((selectedSpriteStructTransform.spriteStruct.canUseEnemy) ? Localization.GetString(Localization.Key.Yes).ToUpper() : Localization.GetString(Localization.Key.No).ToUpper());
        actionMenu.Find("UseCountMax").Find("Text").GetComponent<Text>().text = ((selectedSpriteStructTransform.spriteStruct.useCountMax == 0) ? Localization.GetString(Localization.Key.Infinite).ToUpper() : (selectedSpriteStructTransform.spriteStruct.useCountMax + string.Empty));
    }

    /// <summary>
    /// Runs exactly one CursorMenu per frame, chosen by activeMenu. Inside a category,
    /// actionMenuActive picks between the panel and the tile grid.
    /// </summary>
    void Update()
    {
        switch (activeMenu)
        {
            case Menu.Main:
                cursorMenu.Update();
                break;
            case Menu.IntroMessage:
                introMessageMenu.Update();
                break;
            case Menu.Weapon:
            case Menu.Secondary:
            case Menu.Helmet:
            case Menu.Body:
                if (actionMenuActive)
                {
                    actionsCursorMenu.Update();

                    // Back steps out one level: here from the panel to the tile grid, and in the
                    // branch below from the grid to Main.
                    if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Back))
                    {
                        SetActionMenuActive(false);
                    }
                }
                else
                {
                    switch (activeMenu)
                    {
                        case Menu.Weapon:
                            weaponCursorMenu.Update();
                            break;
                        case Menu.Secondary:
                            secondaryCursorMenu.Update();
                            break;
                        case Menu.Helmet:
                            helmetCursorMenu.Update();
                            break;
                        case Menu.Body:
                            bodyCursorMenu.Update();
                            break;
                    }

                    if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Back))
                    {
                        SelectMenu(Menu.Main);
                    }
                }
                break;
        }
    }


    /// <summary>
    /// First undoes the layout of the menu being left, then sets up the new one. Leaving a category
    /// puts its mask back at its main-grid spot with a two-row grid. Entering one hides the others
    /// and shows it at the top left, 168 × 2 = 336 tall for four rows of 84.
    /// </summary>
    private void SelectMenu(Menu menu)
    {
        switch (activeMenu)
        {
            case Menu.Main:
                SetMainButtonsAccessible(false);
                break;

            case Menu.Body:
                bodyContainerMask.anchoredPosition = new Vector2(8.4f, -0.9f);
                bodyContainerMask.sizeDelta = new Vector2(510, 168);

                // Puts the main cursor back on the entry it had before the category was opened.
                cursorMenu.SelectPreviouslySelectedIndex();
                ReorganizeContainer(ref bodyCursorMenu, bodySpriteStructTransformList, 2);
                // ReorganizeContainer selected the first tile; this clears that highlight.
                // HideActionMenu then hides the panel that the tile's select delegate turned on.
                bodyCursorMenu.TriggerDeselectFunc();
                HideActionMenu();
                break;
            case Menu.Helmet:
                helmetContainerMask.anchoredPosition = new Vector2(-525, -0.9f);
                helmetContainerMask.sizeDelta = new Vector2(510, 168);

                cursorMenu.SelectPreviouslySelectedIndex();
                ReorganizeContainer(ref helmetCursorMenu, helmetSpriteStructTransformList, 2);
                helmetCursorMenu.TriggerDeselectFunc();
                HideActionMenu();
                break;
            case Menu.Weapon:
                weaponContainerMask.anchoredPosition = new Vector2(-525, 193f);
                weaponContainerMask.sizeDelta = new Vector2(510, 168);

                cursorMenu.SelectPreviouslySelectedIndex();
                ReorganizeContainer(ref weaponCursorMenu, weaponSpriteStructTransformList, 2);
                weaponCursorMenu.TriggerDeselectFunc();
                HideActionMenu();
                break;
            case Menu.Secondary:
                secondaryContainerMask.anchoredPosition = new Vector2(8.4f, 193f);
                secondaryContainerMask.sizeDelta = new Vector2(510, 168);

                cursorMenu.SelectPreviouslySelectedIndex();
                ReorganizeContainer(ref secondaryCursorMenu, secondarySpriteStructTransformList, 2);
                secondaryCursorMenu.TriggerDeselectFunc();
                HideActionMenu();
                break;
        }

        activeMenu = menu;

        switch (menu)
        {
            case Menu.Main:
                SetMainButtonsAccessible(true);
                SetAllLabelVisibility(true);
                SetAllContainerVisibility(true);
                break;
            case Menu.Body:
                SetAllLabelVisibility(false);
                SetAllContainerVisibility(false);
                bodyContainerMask.gameObject.SetActive(true);
                bodyContainerMask.anchoredPosition = new Vector2(-525, 193f);
                bodyContainerMask.sizeDelta = new Vector2(1043.3f, 168f * 2);
                // Clears the tile highlight, rebuilds the grid four rows tall and removes the main
                // cursor highlight. The category then starts in tile browsing, with the panel not
                // taking input.
                bodyCursorMenu.TriggerDeselectFunc();
                ReorganizeContainer(ref bodyCursorMenu, bodySpriteStructTransformList, 4);
                cursorMenu.TriggerDeselectFunc();
                SetActionMenuActive(false);
                break;
            case Menu.Helmet:
                SetAllLabelVisibility(false);
                SetAllContainerVisibility(false);
                helmetContainerMask.gameObject.SetActive(true);
                helmetContainerMask.anchoredPosition = new Vector2(-525, 193f);
                helmetContainerMask.sizeDelta = new Vector2(1043.3f, 168f * 2);
                helmetCursorMenu.TriggerDeselectFunc();
                ReorganizeContainer(ref helmetCursorMenu, helmetSpriteStructTransformList, 4);
                cursorMenu.TriggerDeselectFunc();
                SetActionMenuActive(false);
                break;
            case Menu.Weapon:
                SetAllLabelVisibility(false);
                SetAllContainerVisibility(false);
                weaponContainerMask.gameObject.SetActive(true);
                weaponContainerMask.anchoredPosition = new Vector2(-525, 193f);
                weaponContainerMask.sizeDelta = new Vector2(1043.3f, 168f * 2);
                weaponCursorMenu.TriggerDeselectFunc();
                ReorganizeContainer(ref weaponCursorMenu, weaponSpriteStructTransformList, 4);
                cursorMenu.TriggerDeselectFunc();
                SetActionMenuActive(false);
                break;
            case Menu.Secondary:
                SetAllLabelVisibility(false);
                SetAllContainerVisibility(false);
                secondaryContainerMask.gameObject.SetActive(true);
                secondaryContainerMask.anchoredPosition = new Vector2(-525, 193f);
                secondaryContainerMask.sizeDelta = new Vector2(1043.3f, 168f * 2);
                secondaryCursorMenu.TriggerDeselectFunc();
                ReorganizeContainer(ref secondaryCursorMenu, secondarySpriteStructTransformList, 4);
                cursorMenu.TriggerDeselectFunc();
                SetActionMenuActive(false);
                break;
        }
    }

    private void SetAllLabelVisibility(bool set)
    {
        transform.Find("Label_Weapon").gameObject.SetActive(set);
        transform.Find("Label_Secondary").gameObject.SetActive(set);
        transform.Find("Label_Helmet").gameObject.SetActive(set);
        transform.Find("Label_Body").gameObject.SetActive(set);
    }

    public void SetAllContainerVisibility(bool set)
    {
        transform.Find("WeaponContainer_Mask").gameObject.SetActive(set);
        transform.Find("SecondaryContainer_Mask").gameObject.SetActive(set);
        transform.Find("HelmetContainer_Mask").gameObject.SetActive(set);
        transform.Find("BodyContainer_Mask").gameObject.SetActive(set);
    }

    /// <summary>
    /// Dims the main buttons to 30% opacity while a category is open. Only the look changes; the
    /// main menu gets no input then anyway, because Update runs only the category's menus.
    /// </summary>
    private void SetMainButtonsAccessible(bool set)
    {
        transform.Find("BtnNone").Find("Text").GetComponent<Text>().color = (set) ? new Color(1f, 1f, 1f, 1f) : new Color(1f, 1f, 1f, 0.3f);
        transform.Find("BtnAll").Find("Text").GetComponent<Text>().color = (set) ? new Color(1f, 1f, 1f, 1f) : new Color(1f, 1f, 1f, 0.3f);
        transform.Find("BtnOnlyDefaults").Find("Text").GetComponent<Text>().color = (set) ? new Color(1f, 1f, 1f, 1f) : new Color(1f, 1f, 1f, 0.3f);
        transform.Find("BtnWorkshop").Find("Text").GetComponent<Text>().color = (set) ? new Color(1f, 1f, 1f, 1f) : new Color(1f, 1f, 1f, 0.3f);
        transform.Find("BtnBack").Find("Text").GetComponent<Text>().color = (set) ? new Color(1f, 1f, 1f, 1f) : new Color(1f, 1f, 1f, 0.3f);
        transform.Find("BtnNewGame").Find("Text").GetComponent<Text>().color = (set) ? new Color(1f, 1f, 1f, 1f) : new Color(1f, 1f, 1f, 0.3f);
    }

    /// <summary>
    /// Values that Update and SelectMenu switch on; IntroMessage is the starting value.
    /// </summary>
    private enum Menu
    {
        Main,
        Weapon,
        Secondary,
        Helmet,
        Body,
        Actions,
        IntroMessage,
    };

    /// <summary>
    /// worldPositionStays false keeps the prefab's own anchoring relative to container. The
    /// position set here is later overwritten by ReorganizeContainer.
    /// </summary>
    private Transform CreateSpriteStructDisplay(GameSettings.SpriteStruct spriteStruct, Transform container, float positionX, float positionY)
    {
        Transform newSpriteStruct = Instantiate(NewGameSettings_SpriteStructSingle);
        newSpriteStruct.SetParent(container, false);
        newSpriteStruct.GetComponent<RectTransform>().anchoredPosition = new Vector2(positionX, positionY);
        return newSpriteStruct;
    }
    /// <summary>
    /// Redraws every tile of all four categories from its SpriteStruct; needed after any bulk
    /// change of settings.
    /// </summary>
    private void UpdateAllSpriteStructTransforms()
    {
        foreach (SpriteStructTransform spriteStructTransform in weaponSpriteStructTransformList)
        {
            spriteStructTransform.Update();
        }
        foreach (SpriteStructTransform spriteStructTransform in secondarySpriteStructTransformList)
        {
            spriteStructTransform.Update();
        }
        foreach (SpriteStructTransform spriteStructTransform in helmetSpriteStructTransformList)
        {
            spriteStructTransform.Update();
        }
        foreach (SpriteStructTransform spriteStructTransform in bodySpriteStructTransformList)
        {
            spriteStructTransform.Update();
        }
    }

    /// <summary>
    /// Pairs one on-screen tile with the SpriteStruct it shows. Its methods are hooked into the
    /// category CursorMenus as select, deselect and click handlers.
    /// </summary>
    private struct SpriteStructTransform
    {
        public Transform transform;
        public GameSettings.SpriteStruct spriteStruct;

        public SpriteStructTransform(Transform transform, GameSettings.SpriteStruct spriteStruct)
        {
            this.transform = transform;
            this.spriteStruct = spriteStruct;
        }

        /// <summary>
        /// The border is white when the sprite is in use and black when not. A use limit of 0 shows
        /// as blank, and the workshop icon appears only when IsWorkshop is true.
        /// </summary>
        public void Update()
        {
            transform.Find("Sprite").GetComponent<RawImage>().texture = spriteStruct.GetTexture2D();
            transform.Find("SpawnAsFriendly").GetComponent<Image>().sprite = (spriteStruct.canUseFriendly) ? NewGameSettings.instance.spawnAsFriendly_1 : NewGameSettings.instance.spawnAsFriendly_0;
            transform.Find("SpawnAsEnemy").GetComponent<Image>().sprite = (spriteStruct.canUseEnemy) ? NewGameSettings.instance.spawnAsEnemy_1 : NewGameSettings.instance.spawnAsEnemy_0;
            transform.Find("UseCountMax").GetComponent<Text>().text = ((spriteStruct.useCountMax == 0) ? string.Empty : (spriteStruct.useCountMax + string.Empty));
            transform.Find("Name").GetComponent<Text>().text = spriteStruct.nameReadable;
            transform.Find("Border").GetComponent<Image>().color = (spriteStruct.inUse) ? new Color(1f, 1f, 1f) : new Color(0f, 0f, 0f);
            transform.Find("WorkshopIcon").gameObject.SetActive(spriteStruct.IsWorkshop());
        }
        /// <summary>
        /// Highlights the tile and shows its settings in the panel while the player browses tiles.
        /// </summary>
        public void OnSelect()
        {
            transform.Find("Background").gameObject.SetActive(true);
            NewGameSettings.instance.ShowActionMenu(this);
        }
        public void OnDeselect()
        {
            transform.Find("Background").gameObject.SetActive(false);
        }
        /// <summary>
        /// Opens the panel with input, so Update sends input to actionsCursorMenu until Back is
        /// pressed.
        /// </summary>
        public void OnClick()
        {
            NewGameSettings.instance.ShowActionMenu(this, true);
        }
    }
}
