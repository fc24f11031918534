/*
 * Drives a load-game screen with three panels built under one parent: a dynasty list, a list of
 * saves for the chosen dynasty, and a delete confirmation. Open refreshes the save file manager
 * and fills the dynasty list with panels taken from the global object pool. Clicking a dynasty
 * fills the save list, and clicking a save raises GameLoadRequested with that save's filename. A
 * delete request checks out one extra preview panel and records the target in SaveToDelete and
 * IsDeletingDynasty; confirming deletes the target and calls Open to rebuild.
 * InitializeLoadGameSubMenuController must run before Open or Close, since both use the menus it
 * creates.
 */
using static Telmetra.StarDynasties.Engine.GameLoader;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

class LoadGameSubMenuController : SubMenuController
{
    #region Controls
    private GameObject ChooseDynastyMenu;
    private GameObject ChooseSaveMenu;
    private GameObject ConfirmDeleteMenu;
    /// <summary>
    /// Empty container that receives the pooled preview panel on each delete request; the panel is
    /// centered inside it with SetAtMidpoint.
    /// </summary>
    private GameObject ConfirmDeleteSavedFileSlot;

    private ScrollViewController ChooseDynastyScrollView;
    private ScrollViewController ChooseSaveScrollView;

    /// <summary>
    /// Panels currently checked out of the pool for the dynasty list. This stays null until the
    /// first clear, then is replaced by a fresh list each time the old panels are released.
    /// </summary>
    private List<SavedFilePanelController> ChooseDynastyFilePanelList;
    private List<SpecificSavedFilePanelController> ChooseSaveFilePanelList;

    private ButtonController ConfirmDeleteButton;
    private TextRenderer DeleteDynastyWarning;
    private TooltipController TooltipController;
    #endregion


    #region Events        
    /// <summary>
    /// Raised with the filename from SaveFileManager.GetFilename when a save row is clicked;
    /// nothing is raised if no handler is attached.
    /// </summary>
    public event Action<string> GameLoadRequested;
    #endregion


    #region Fields
    private MainMenuController MainMenuController;

    /// <summary>
    /// Chooses between DeleteDynasty and Delete in ConfirmDeleteButton_Clicked; set together with
    /// SaveToDelete by the two delete-request handlers.
    /// </summary>
    private bool IsDeletingDynasty;
    /// <summary>
    /// Non-null exactly while a preview panel is checked out, so CloseConfirmDeleteMenu uses it to
    /// decide whether SaveToDeleteFilePanel must go back to the pool.
    /// </summary>
    private SavedGameSummary SaveToDelete;
    /// <summary>
    /// Typed as PooledBehaviour so it can hold either panel type; it is not cleared on release, so
    /// read it only while SaveToDelete is set.
    /// </summary>
    private PooledBehaviour SaveToDeleteFilePanel;
    #endregion


    #region Methods        
    /// <summary>
    /// Builds all three panels as children of menu and ends with all of them hidden. The two list
    /// menus share one scroll bar ColorBlock.
    /// </summary>
    public void InitializeLoadGameSubMenuController(GameObject menu, MainMenuController mainMenuController)
    {
        MainMenuController = mainMenuController;

        ChooseDynastyMenu = UIFactory.CreateEmpty("Choose Dynasty Menu", menu);
        ChooseDynastyMenu.AddComponent<Image>().SetConcise(Color.black, UIFactory._BorderSprite);
        ChooseDynastyMenu.AddComponent<LayoutElement>().SetConcise(minWidth: 340);
        UIFactory.AddLayoutGroup<VerticalLayoutGroup>(ChooseDynastyMenu, null, TextAnchor.MiddleCenter, true, true, true, true, 0);
        
        GameObject contentArea = UIFactory.CreateEmpty("Choose Dynasty Menu Contents", ChooseDynastyMenu);
        UIFactory.AddLayoutGroup<VerticalLayoutGroup>(contentArea, null, TextAnchor.UpperLeft, true, true, true, true, -2);
        UIFactory.AddContentSizeFitter(contentArea, ContentSizeFitter.FitMode.Unconstrained, ContentSizeFitter.FitMode.PreferredSize);
        // Clips the dynasty content to its own rectangle; the save menu content gets no such mask.
        contentArea.AddComponent<RectMask2D>();

        TextRenderer title = TextRenderer.CreateWithinContainer(contentArea);
        title.InitializeTextRenderer(textType: TextType.MenuHeader, alignment: TMPro.TextAlignmentOptions.Center, string_: LazyText.Get("CHOOSE DYNASTY"));
        title.ContainerLayoutElement.SetConcise(minHeight: 32);


        ChooseDynastyScrollView = ScrollViewController.Create(contentArea);
        ChooseDynastyScrollView.SetBorderColor(new Color(0, 0, 0, 0));

        // new ColorBlock() starts with every field zeroed, so colorMultiplier must be set to 1
        // explicitly, or each tint would be scaled to zero.
        ColorBlock colorBlock = new ColorBlock();
        colorBlock.normalColor = new Color(1, 0.5f, 0, 0.5f);
        colorBlock.highlightedColor = new Color(1, 0.5f, 0, 0.5f);
        colorBlock.pressedColor = new Color(1, 0.5f, 0, 0.25f);
        colorBlock.disabledColor = new Color(0, 0, 0, 0.25f);
        colorBlock.colorMultiplier = 1;

        ChooseDynastyScrollView.gameObject.GetComponent<Image>().color = new Color(0, 0, 0, 0.5f);
        ChooseDynastyScrollView.SetScrollBarColors(colorBlock, new Color(1, 0.5f, 0.5f, 0.2f));
        UIFactory.AddLayoutElement(ChooseDynastyScrollView.gameObject, minHeight: 500);


        // Tooltip text is a header followed by two line breaks, then the explanation appended in
        // the fixed text color.
        LazyText tooltipContent = LazyText.Get("Save Compatibility" + Environment.NewLine + Environment.NewLine);
        tooltipContent.AppendInColor(UIFactory._TextFixedColor.ToColor(), 
            "If your game has been updated, your saves may no longer be compatible with this version of Star Dynasties, and are hidden.");


        TextRenderer hidden = TextRenderer.CreateWithinContainer(contentArea);
        hidden.InitializeTextRenderer(textType: TextType.SmallText, alignment: TMPro.TextAlignmentOptions.Center, string_: LazyText.Get("Can't see your saves?"));
        hidden.ContainerLayoutElement.SetConcise(minHeight: 24);
        
        // The tooltip is attached to the container of the small hint text, so hovering that line
        // shows the compatibility note.
        TooltipController = gameObject.AddComponent<TooltipController>();
        TooltipController.InitializeTooltipController(MainMenuController.TooltipCanvasObject);
        TooltipController.SetTooltipText(hidden.ContainerObject, tooltipContent, false);

        #region Choose Save Menu
        ChooseSaveMenu = UIFactory.CreateEmpty("Choose Save Menu", menu);
        ChooseSaveMenu.AddComponent<Image>().SetConcise(Color.black, UIFactory._BorderSprite);
        UIFactory.AddLayoutElement(ChooseSaveMenu, minWidth: 340);
        UIFactory.AddLayoutGroup<VerticalLayoutGroup>(ChooseSaveMenu, null, TextAnchor.MiddleCenter, true, true, true, true, 0);

        GameObject saveContentArea = UIFactory.CreateEmpty("Choose Save Menu Contents", ChooseSaveMenu);
        UIFactory.AddLayoutGroup<VerticalLayoutGroup>(saveContentArea, null, TextAnchor.UpperLeft, true, true, true, true, -2);
        UIFactory.AddContentSizeFitter(saveContentArea, ContentSizeFitter.FitMode.Unconstrained, ContentSizeFitter.FitMode.PreferredSize);


        TextRenderer chooseSaveTitle = TextRenderer.CreateWithinContainer(saveContentArea);
        chooseSaveTitle.InitializeTextRenderer(textType: TextType.MenuHeader, alignment: TMPro.TextAlignmentOptions.Center, string_: LazyText.Get("CHOOSE SAVE"));
        chooseSaveTitle.ContainerLayoutElement.SetConcise(minHeight: 32);


        ChooseSaveScrollView = ScrollViewController.Create(saveContentArea);
        ChooseSaveScrollView.SetBorderColor(new Color(0, 0, 0, 0));
        ChooseSaveScrollView.gameObject.GetComponent<Image>().color = new Color(0, 0, 0, 0.5f);
        ChooseSaveScrollView.SetScrollBarColors(colorBlock, new Color(1, 0.5f, 0.5f, 0.2f));
        UIFactory.AddLayoutElement(ChooseSaveScrollView.gameObject, minHeight: 500);


        // A renderer with no text, used only to reserve 16 units of height under the save scroll
        // view.
        TextRenderer chooseSaveSpacer = TextRenderer.CreateWithinContainer(saveContentArea);
        chooseSaveSpacer.ContainerLayoutElement.SetConcise(minHeight: 16);
        #endregion

        #region Confirm Delete Menu
        ConfirmDeleteMenu = UIFactory.CreateEmpty("Confirm Delete Menu", menu);
        ConfirmDeleteMenu.AddComponent<Image>().SetConcise(Color.black, UIFactory._BorderSprite);
        UIFactory.AddLayoutElement(ConfirmDeleteMenu, minWidth: 340);
        UIFactory.AddLayoutGroup<VerticalLayoutGroup>(ConfirmDeleteMenu, null, TextAnchor.MiddleCenter, true, true, true, true, 0);

        GameObject confirmDeleteContentArea = UIFactory.CreateEmpty("Confirm Delete Menu Contents", ConfirmDeleteMenu);
        UIFactory.AddLayoutGroup<VerticalLayoutGroup>(confirmDeleteContentArea, null, TextAnchor.UpperLeft, true, true, true, true, -2);
        UIFactory.AddContentSizeFitter(confirmDeleteContentArea, ContentSizeFitter.FitMode.Unconstrained, ContentSizeFitter.FitMode.PreferredSize);


        TextRenderer confirmDeleteTitle = TextRenderer.CreateWithinContainer(confirmDeleteContentArea);
        confirmDeleteTitle.InitializeTextRenderer(textType: TextType.MenuHeader, alignment: TMPro.TextAlignmentOptions.Center, string_: LazyText.Get("CONFIRM DELETE"));
        confirmDeleteTitle.ContainerLayoutElement.SetConcise(minHeight: 32);

        ConfirmDeleteSavedFileSlot = UIFactory.CreateEmpty("Confirm Delete Saved File", confirmDeleteContentArea);
        UIFactory.AddLayoutElement(ConfirmDeleteSavedFileSlot, minWidth: 340, minHeight: 150);

        // Shown only for dynasty deletes; the two request handlers toggle it each time the dialog
        // opens.
        DeleteDynastyWarning = TextRenderer.CreateWithinContainer(confirmDeleteContentArea);
        DeleteDynastyWarning.InitializeTextRenderer(textType: TextType.SmallText, alignment: TMPro.TextAlignmentOptions.Center, string_: LazyText.Get("Warning: This will delete all saved games for this dynasty!"));
        DeleteDynastyWarning.ContainerLayoutElement.SetConcise(minHeight: 48);

        ConfirmDeleteButton = global::MainMenuController.AddButton(confirmDeleteContentArea, "DELETE SAVE", true);
        #endregion



        ConfirmDeleteButton.Clicked += ConfirmDeleteButton_Clicked;

        // Leaves every panel hidden after setup; CloseConfirmDeleteMenu finds SaveToDelete null at
        // this point, so nothing is released.
        Close();
    }

    void OnDestroy()
    {
        // Hands every checked-out list panel back to the global pool; the save-list clear also
        // closes the confirm dialog and releases its preview panel if one is out.
        ClearPreviousChooseDynasty();
        ClearPreviousChooseSave();
    }

    public void Close()
    {
        ChooseDynastyMenu.SetActive(false);
        ChooseSaveMenu.SetActive(false);
        CloseConfirmDeleteMenu();
    }

    public void Open()
    {
        // Resets to the dynasty view: the save list and confirm dialog are hidden, and any preview
        // panel is released. Save-list panels stay checked out until the next dynasty click or
        // destroy.
        Close();

        ChooseDynastyMenu.SetActive(true);


        // A new content object is built on each open and handed to the scroll view at the end.
        GameObject loadableSavesObject = UIFactory.CreateEmpty("Loadable Dynasties");
        UIFactory.AddContentSizeFitter(loadableSavesObject, ContentSizeFitter.FitMode.PreferredSize, ContentSizeFitter.FitMode.PreferredSize);
        UIFactory.AddLayoutGroup<VerticalLayoutGroup>(loadableSavesObject, new RectOffset(2, 2, 2, 2), TextAnchor.UpperLeft, false, false, true, true, 4);


        // Releases the previous panels before the refresh so a rebuild never keeps stale rows. The
        // null check inside covers the first open, when no list exists yet.
        ClearPreviousChooseDynasty();
        // Refreshing before GetDynasties makes the list reflect deletions done just before Open
        // was called from the confirm handler.
        MainManager.ResourceManager.SaveFileManager.RefreshSaveFileDictionary();

        foreach (SavedGameSummary entry in MainManager.ResourceManager.SaveFileManager.GetDynasties())
        {
            // Each row comes from the pool, parented under the new content object, and is tracked
            // so it can be released later.
            SavedFilePanelController slot = MainManager.GlobalObjectPool.Get<SavedFilePanelController>(loadableSavesObject);
            slot.InitializeSavedFilePanelController(entry, MainMenuController, true);
            

            ChooseDynastyFilePanelList.Add(slot);
            slot.FileClicked += DynastySavedFileClicked;
            slot.FileDeleteRequesed += DynastedSavedFileDeleteRequested;
        }


        ChooseDynastyScrollView.SetContents(loadableSavesObject);
    }



    private void ClearPreviousChooseDynasty()
    {
        if (ChooseDynastyFilePanelList != null)
            foreach (var slot in ChooseDynastyFilePanelList)
                MainManager.GlobalObjectPool.Release(slot);

        ChooseDynastyFilePanelList = new List<SavedFilePanelController>();
    }


    /// <summary>
    /// Opens the save list beside the dynasty list, which stays visible, and fills it with the
    /// chosen dynasty's saves.
    /// </summary>
    private void DynastySavedFileClicked(object sender, UnityEngine.EventSystems.PointerEventData eventData)
    {
        MainManager.AudioManager.PlayEffectSeperately("ButtonClick");

        // The event sender is the clicked panel's GameObject, and the dynasty is read from its
        // panel component.
        SavedGameSummary dynasty = ((GameObject)sender).GetComponent<SavedFilePanelController>().SavedGameSummary;


        ChooseSaveMenu.SetActive(true);

        GameObject loadableSavesObject = UIFactory.CreateEmpty("Loadable Saves");
        UIFactory.AddContentSizeFitter(loadableSavesObject, ContentSizeFitter.FitMode.PreferredSize, ContentSizeFitter.FitMode.PreferredSize);
        UIFactory.AddLayoutGroup<VerticalLayoutGroup>(loadableSavesObject, new RectOffset(2, 2, 2, 2), TextAnchor.UpperLeft, false, false, true, true, 4);


        // Clearing also closes any open delete confirmation, because it may refer to a save panel
        // from the list being replaced.
        ClearPreviousChooseSave();
        foreach (SavedGameSummary entry in MainManager.ResourceManager.SaveFileManager.GetSaves(dynasty))
        {
            SpecificSavedFilePanelController slot = MainManager.GlobalObjectPool.Get<SpecificSavedFilePanelController>(loadableSavesObject);
            slot.InitializeSpecificSavedFilePanelController(entry, MainMenuController, true);


            ChooseSaveFilePanelList.Add(slot);
            slot.FileClicked += SaveFileClicked;
            slot.FileDeleteRequesed += SaveFileDeleteRequested;
        }

        ChooseSaveScrollView.SetContents(loadableSavesObject);
    }

    private void ClearPreviousChooseSave()
    {
        CloseConfirmDeleteMenu();

        if (ChooseSaveFilePanelList != null)
            foreach (var slot in ChooseSaveFilePanelList)
                MainManager.GlobalObjectPool.Release(slot);

        ChooseSaveFilePanelList = new List<SpecificSavedFilePanelController>();
    }

    /// <summary>
    /// Only passes the filename outward; loading itself happens in whoever handles
    /// GameLoadRequested.
    /// </summary>
    private void SaveFileClicked(object sender, UnityEngine.EventSystems.PointerEventData eventData)
    {
        MainManager.AudioManager.PlayEffectSeperately("ButtonClick");
        
        var panelController = ((GameObject)sender).GetComponent<SpecificSavedFilePanelController>();

        if (GameLoadRequested != null)
            GameLoadRequested(MainManager.ResourceManager.SaveFileManager.GetFilename(panelController.SavedGameSummary));
    }

    /// <summary>
    /// Shows the confirm dialog for one save, hides the dynasty warning and draws a pooled copy of
    /// the save's panel as a preview.
    /// </summary>
    private void SaveFileDeleteRequested(object sender, UnityEngine.EventSystems.PointerEventData eventData)
    {            
        MainManager.AudioManager.PlayEffectSeperately("ButtonClick");

        // Must run before SaveToDelete is overwritten, so the preview panel from an earlier
        // request is released rather than lost.
        CloseConfirmDeleteMenu();

        SaveToDelete = ((GameObject)sender).GetComponent<SpecificSavedFilePanelController>().SavedGameSummary;
        IsDeletingDynasty = false;

        ConfirmDeleteMenu.SetActive(true);
        DeleteDynastyWarning.ContainerObject.SetActive(false);

        SaveToDeleteFilePanel = MainManager.GlobalObjectPool.Get<SpecificSavedFilePanelController>(ConfirmDeleteSavedFileSlot);
        UIFactory.SetAtMidpoint(SaveToDeleteFilePanel.gameObject, 0, 0);
        
        // The cast always succeeds here, because the pool call just above requested a
        // SpecificSavedFilePanelController.
        var panelController = SaveToDeleteFilePanel as SpecificSavedFilePanelController;
        panelController.InitializeSpecificSavedFilePanelController(SaveToDelete, MainMenuController, false);
    }

    /// <summary>
    /// Same flow as SaveFileDeleteRequested, but for a whole dynasty: the warning is shown and
    /// IsDeletingDynasty is set so the confirm handler calls DeleteDynasty.
    /// </summary>
    private void DynastedSavedFileDeleteRequested(object sender, UnityEngine.EventSystems.PointerEventData eventData)
    {
        MainManager.AudioManager.PlayEffectSeperately("ButtonClick");

        CloseConfirmDeleteMenu();

        SaveToDelete = ((GameObject)sender).GetComponent<SavedFilePanelController>().SavedGameSummary;
        IsDeletingDynasty = true;


        ConfirmDeleteMenu.SetActive(true);
        DeleteDynastyWarning.ContainerObject.SetActive(true);

        SaveToDeleteFilePanel = MainManager.GlobalObjectPool.Get<SavedFilePanelController>(ConfirmDeleteSavedFileSlot);
        UIFactory.SetAtMidpoint(SaveToDeleteFilePanel.gameObject, 0, 0);

        var panelController = SaveToDeleteFilePanel as SavedFilePanelController;
        // This uses the initializer overload that takes two flags instead of the main menu
        // controller, unlike the list rows built in Open.
        panelController.InitializeSavedFilePanelController(SaveToDelete, true, false);
    }

    /// <summary>
    /// Hides the dialog and returns the preview panel to the pool. Clearing SaveToDelete makes
    /// repeated calls harmless, because the release is skipped once nothing is checked out.
    /// </summary>
    private void CloseConfirmDeleteMenu()
    {
        ConfirmDeleteMenu.SetActive(false);

        if (SaveToDelete != null)
        {
            MainManager.GlobalObjectPool.Release(SaveToDeleteFilePanel);
            SaveToDelete = null;
        }
    }

    /// <summary>
    /// Deletes whichever target the last request recorded, then calls Open. Open closes the dialog,
    /// releasing the preview, re-reads the save files and rebuilds the dynasty list, so after
    /// deleting a single save the user is returned to the dynasty view.
    /// </summary>
    private void ConfirmDeleteButton_Clicked(object sender, UnityEngine.EventSystems.PointerEventData eventData)
    {
        MainManager.AudioManager.PlayEffectSeperately("ButtonClick");

        if (IsDeletingDynasty)
        {
            MainManager.ResourceManager.SaveFileManager.DeleteDynasty(SaveToDelete);
            Open();
        }
        else
        {                
            MainManager.ResourceManager.SaveFileManager.Delete(SaveToDelete);
            Open();
        }
    }
    #endregion
}
