/*
 * Base for paged option pickers: subclasses set up and draw each slot and decide whether an
 * instance can be shown or selected, while this class maps the pager's current page onto the slot
 * RectTransforms under ListPivot. Initialise must run first; it creates the pager, collects slots
 * and their buttons, and finds a HidingMenuHandler on the parent and a MessagePanel on this
 * object. Open shows the host and draws the page, selecting stores an instance index and redraws,
 * and confirming calls OnConfirm and closes.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class GenericSelectionUI : InteractableUIElement
{
    protected RectTransform[] OptionsUIs;
	protected ActionButton[] SelectionButtons;

    protected HidingMenuHandler HidingMenu;
    protected MessagePanel MessagePanel;

    protected Pager pager;

    public Transform ListPivot;

    public ActionButton nextBtn;
	public ActionButton prevBtn;
	public ActionButton confirmBtn;
    public ActionButton backBtn;


    public void Initialise()
    {
        pager = new Pager();
        pager.onRefresh = OnRefreshPage;

        // Every child RectTransform of ListPivot becomes one slot, and each slot's first
        // ActionButton child becomes its select button at the same index.
        OptionsUIs = TransformUtils.Children<RectTransform>(ListPivot);
        SelectionButtons = new ActionButton[OptionsUIs.Length];

        HidingMenu = gameObject.transform.parent.GetComponent<HidingMenuHandler>();
        MessagePanel = gameObject.GetComponent<MessagePanel>();

        for (int i = 0; i < OptionsUIs.Length; ++i) 
		{
			var op = OptionsUIs[i];
            Init(op);
			SelectionButtons [i] = OptionsUIs[i].GetComponentInChildren<ActionButton> ();
		}

        nextBtn.action = pager.Next;
		prevBtn.action = pager.Prev;
		confirmBtn.action = ConfirmOption;

        confirmBtn.SetActive(false);

        // The back button is optional; when present it closes the menu.
        if ((backBtn != null))
        {
            backBtn.action = Close;
        }
    }
        /// <summary>
        /// iUI is the slot index on screen and iInstance the index across all pages.
        /// </summary>
        protected abstract void Init(RectTransform optionUi);
    protected abstract void DrawOption(int iUI, int iInstance, bool canBeSelected);
    protected abstract bool CanBeShown(int iInstance);
    protected abstract bool CanBeSelected(int iInstance);
    protected abstract void OnConfirm();

    public void OnRefreshPage()
    {
        int iS = pager.From;
        for (int i = 0; i < OptionsUIs.Length; ++i)
        {
            // optionUI
            var optionUI = OptionsUIs[i];
            // Example: From 6 with 3 slots covers instances 6, 7 and 8; with NTotal 8 the third
            // slot is hidden.
            int iI = iS + i;

            bool has = (iI < pager.NTotal) && CanBeShown(iI);
            optionUI.SetActive(has);

            if (has)
            {
                bool canBeSelected = CanBeSelected(iI);

                DrawOption(i, iI, canBeSelected);

                // select option
                int _iInstance = iI;

                // Each visible slot gets a fresh action; non-selectable ones pop no_choice instead
                // of selecting.
                var select = SelectionButtons[i];
                select.SetInteractable(canBeSelected);

                if ((canBeSelected))
                {
                    select.action = () => SelectOption(_iInstance);
                }
                else
                {
                    select.action = () => EH.I.Pop("no_choice");
                }
            }
        }
    }

	protected int selectedOptionIndex;
	protected void SelectOption(int iOption)
	{
		// Redrawing the page lets DrawOption reflect the new selectedOptionIndex.
		selectedOptionIndex = iOption;

        OnRefreshPage();
    }

    public void ConfirmOption()
	{
        // Does nothing while the menu is inactive, so OnConfirm runs only while it is open.
        if (!this.gameObject.activeInHierarchy) return;

        OnConfirm();

        Close();
    }

    public void Close()
    {
        if (!this.gameObject.activeInHierarchy) return;

        // MessagePanel takes precedence here when both hosts exist, whereas Open prefers
        // HidingMenu.
        if (MessagePanel != null)
        {
            StaticInput.ForceInGameStopFocusOn(MessagePanel.GetComponentInChildren<SelectableFocusGroup>());
            MessagePanel.CloseMessage(forceClear: false);
        }
        else if (HidingMenu != null) 
        {
            StaticInput.ForceInGameStopFocusOn(HidingMenu.GetComponentInChildren<SelectableFocusGroup>());
            HidingMenu.SetPhaseHinted(resetAutoBlock: false, testing: false);
        }
        confirmBtn.SetActive(false);
    }
    public void Open()
    {
        // Page arrows appear only when there is more than one page.
        prevBtn.SetActive(pager.NPages != 1);
        nextBtn.SetActive(pager.NPages != 1);

        confirmBtn.SetActive(true);

        if (HidingMenu != null)
        {
            HidingMenu.Enable();
            HidingMenu.SetPhaseShown(testing: false, resetAutoBlock: false);
            StaticInput.ForceInGameStartFocusOn<Selectable>(HidingMenu.GetComponentInChildren<SelectableFocusGroup>());
        }
        else if (MessagePanel != null)
        {
            MessagePanel.OpenMenu(skipAnimation: false);
            StaticInput.ForceInGameStartFocusOn<Selectable>(MessagePanel.GetComponentInChildren<SelectableFocusGroup>());
        }

        OnRefreshPage();
    }
}
