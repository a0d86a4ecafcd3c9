/*
 * Drives a floating info panel attached to a game element, built from optional parts (name,
 * traits, state bar, scale bonuses, notifications). The With* flags switch the name, state, scale
 * and notification parts on. Each show or hide call toggles its part and then calls
 * CheckWholeShow, which turns MainPivotGO on only if at least one part is visible, so the panel
 * closes once its last part is hidden. Notifications that arrive during waiting time are held as
 * one pending entry and added on StartNewDayTriggerPendingNotifications. While a creature is being
 * picked, CheckWholeShow, Hide and HideTemporaryInfo leave the panel as it is, and a click on
 * pickButton runs the callback given to SetCallback before hiding.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GameElementInfoUI : InteractableUIElement
{

    [Header("Parts")]
    public bool WithName;
    public bool WithState;
    public bool WithScales;
    public bool WithNotifs;

    // START: parts
    public GameObject namePivotGO;
    public TextUI nameUI;

    public GameObject traitsAreaUIPivotGO;
    public TraitsAreaUI traitsAreaUI;

    public ScaleBonusUI scaleBonusUI;

    public StateBarUI stateBarUI;

    public NotificationUI notificationUI;

    public FollowTransformUI followUI;

    public ActionButton pickButton;
    public Image pickButtonImage;

    bool initialised;
    /// <summary>
    /// Single pending notification held during waiting time; a null icon means nothing is pending,
    /// and each new waiting-time call overwrites the previous one.
    /// </summary>
    Sprite pendingNotificationIcon = null;
    int pendingNotificationNumber = 0;
    bool pendingNotificationTemporary = false;
    // END: parts

    public void Initialise()
    {

        if (initialised) return;

        if (WithNotifs)
            notificationUI.Initialise();

        // Subscribes so that each morning phase hides the traits; OnDestroy removes the same
        // handler.
        Game.I.onStartPhaseMorning += StartPhaseMorning;

        // Starts hidden; outside creature picking Hide also makes the pick button
        // non-interactable, wiring it to HandleClick the first time.
        Hide();
    }

    public override void OnDestroy()
    {

        // Unsubscribes only while Game.I is still available.
        if (Game.I.NotNull()) {
            Game.I.onStartPhaseMorning -= StartPhaseMorning;
        }

        base.OnDestroy();
    }


    #region Follow
    public void SetFollowing(Transform followTr, Vector3 offset = default, bool noStep = false)
    {
        // Renames this object after the followed transform, e.g. following a transform named Hut
        // gives InfoUI_Hut.
        base.name = "InfoUI_" + followTr.name;

        // keepInsideScreen is turned off before following starts, so the panel may leave the
        // screen along with its target.
        followUI.keepInsideScreen = false;

        followUI.SetFollowing(followTr, offset, noStep);
    }
    #endregion  Follow


    #region Traits
    public void AddTrait(ParameterizedTrait tr)
    {
        traitsAreaUI.AddTrait(tr);
    }

    public void RemoveTrait(ParameterizedTrait tr)
    {
        traitsAreaUI.RemoveTrait(tr);
    }

    public void SetTraits(IEnumerable<ParameterizedTrait> traits)
    {
        traitsAreaUI.AssignTraits(traits);
        traitsAreaUI.CheckShow();

        // The pivot is active only when traits exist, so an empty trait list keeps the trait area
        // out of CheckWholeShow.
        traitsAreaUIPivotGO.SetActiveFast(HasTraits());

        CheckWholeShow(showTraits: true);
    }

    public void ShowTraits()
    {
        traitsAreaUI.SetActive(true);
        traitsAreaUIPivotGO.SetActiveFast(HasTraits());

        CheckWholeShow();
    }

    public void HideTraits()
    {
        traitsAreaUI.SetActive(false);
        // Turning the pivot off is what removes traits from the visibility check in
        // CheckWholeShow.
        traitsAreaUIPivotGO.SetActiveFast(false);

        CheckWholeShow();
    }

    public bool HasTraits()
    {
        return traitsAreaUI.HasTraits();
    }
    #endregion Traits


    #region Name
    public void SetName(string s)
    {
        if (!WithName) return;

        nameUI.Text = s;
    }

    public bool HasName()
    {
        // True for any text other than string.Empty.
        return (nameUI.Text != string.Empty);
    }

    public void ShowName()
    {
        if (!WithName) return;

        // A null or empty name is never shown, so the name pivot stays off and cannot open the
        // panel.
        if (nameUI.Text.IsNullOrEmpty()) return;

        namePivotGO.SetActiveFast(true);

        CheckWholeShow();
    }

    public void HideName()
    {
        if (!WithName) return;

        namePivotGO.SetActiveFast(false);

        CheckWholeShow();
    }
    #endregion Name


    #region Scale
    public void AddScaleGem(Resource scaleGem)
    {
        if (!WithScales) return;

        scaleBonusUI.AddScaleBonus(scaleGem);
    }

    public void RemoveScaleGem(Resource scaleGem)
    {
        if (!WithScales) return;

        scaleBonusUI.RemoveScaleBonus(scaleGem);
    }

    public void ClearScaleGems()
    {
        if (!WithScales) return;

        scaleBonusUI.Clear();
    }

    public void ShowScaleBonus(bool choice)
    {
        if (!WithScales) return;

        // The bonus part is shown only if it holds at least one bonus; ShowScaleBonus(true) on an
        // empty list hides it.
        if (!scaleBonusUI.HasBonuses()) {
            choice = false;
        }

        scaleBonusUI.SetActive(choice);

        CheckWholeShow();
    }
    #endregion


    #region Notifications
    private void ShowNotifications(bool choice)
    {
        if (!WithNotifs) return;

        // showSSIcons is passed as true so notification icons count toward visibility;
        // CheckWholeShow leaves notifications out unless a caller passes it.
        notificationUI.CheckShow(choice);

        CheckWholeShow(showSSIcons: true);
    }

    public void AddNotification(Sprite icon, int number = -1, bool temporary = false, bool showNow = true)
    {
        if (!WithNotifs) return;

        // An icon already present only gets the new number and returns early, regardless of
        // waiting time or showNow, so no second copy is added here.
        if (notificationUI.AlreadyHasNotification(icon))
        {
            notificationUI.RefreshNumber(icon, number);
            return;
        }

        // During waiting time the notification is stored instead of added;
        // StartNewDayTriggerPendingNotifications later replays it.
        if (Game.I.IsPassWaitingTime()) 
        {
            pendingNotificationIcon = icon;
            pendingNotificationNumber = number;
            pendingNotificationTemporary = temporary;
        }
        else
        {
            notificationUI.AddNotification(icon, number, temporary);

            // With showNow false the icon is added but panel visibility waits for a later
            // CheckWholeShow.
            if (showNow) {
                CheckWholeShow(showSSIcons: true);
            }
        }
    }

    public void AddNotification(NotificationType type, int number = -1, bool temporary = false)
    {
        if (!WithNotifs) return;

        Sprite icon = SpritesHandler.Instance.GetNotificationSprite(type);
        // A missing sprite is logged and nothing is added.
        if (icon == null)
        {
            Debug.LogError($"Could not find icon for notification {type}");
            return;
        }

        AddNotification(icon, number: number, temporary: temporary);
    }

    public void RemoveNotification(Sprite icon)
    {
        if (!WithNotifs) return;

        notificationUI.RemoveNotification(icon);
        CheckWholeShow();
    }

    public void RemoveAllNotifications()
    {
        notificationUI.RemoveAllNotifications();
        CheckWholeShow();
    }

    public void StartNewDayTriggerPendingNotifications()
    {
        bool wasPendingNotification = false;
        if (WithNotifs)
        {
            // Temporary notifications are removed first, so the pending one added next is kept
            // even if it is temporary.
            notificationUI.RemoveTemporaryNotifications();

            wasPendingNotification = (pendingNotificationIcon != null);
            if (wasPendingNotification) {
                AddNotification(pendingNotificationIcon, pendingNotificationNumber, pendingNotificationTemporary);
                pendingNotificationIcon = null;
            }
        }

        // Notifications count toward visibility only when a pending one was just added.
        CheckWholeShow(showSSIcons: wasPendingNotification);
    }
    #endregion Notifications


    #region State
    public void SetBarState(int v, bool rising)
    {
        if (!WithState) return;

        // Green while rising, yellow otherwise; SetupNumber with GConfig.I.foodTurns runs before
        // SetValue on every update.
        stateBarUI.SetColor(rising ? Color.green : Color.yellow);
        stateBarUI.SetupNumber(GConfig.I.foodTurns);
        
        stateBarUI.SetValue(v);
    }

    public void ShowBarState(bool choice)
    {
        if (!WithState) return;

        stateBarUI.Show(choice);

        CheckWholeShow();
    }
    #endregion State


    /// <summary>
    /// Morning handler: hiding traits may close the whole panel if no other part is visible.
    /// </summary>
    public void StartPhaseMorning()
    {
        HideTraits();
        CheckWholeShow();
    }

    public void CheckWholeShow(bool showTraits = false, bool showSSIcons = false)
    {
        // While a creature is being picked the panel's visibility is frozen.
        if (MonoSingleton<CreaturePicker>.I.IsCreaturePicking) return;

        // Example: with WithName set and the name pivot active, and everything else off, show is
        // true; hiding the name then makes every term false and MainPivotGO turns off.
        bool show = 
            (WithName && namePivotGO.gameObject.activeSelf) 
            || traitsAreaUIPivotGO.gameObject.activeSelf 
            || (WithState && stateBarUI.IsShown()) 
            || (WithNotifs && showSSIcons && notificationUI.HasSomeIcons() && notificationUI.IsShown()) 
            || (WithScales && scaleBonusUI.gameObject.activeSelf)
            ;

        SetMainPivotGOActive(show);

        // The root object is always activated; only MainPivotGO carries the visible or hidden
        // state.
        base.gameObject.SetActiveFast(true);
        
        if (verbose) Debug.LogError("SET VISIBLE : " + MainPivotGO.activeSelf + " hierar " + MainPivotGO.activeInHierarchy);
    }

    public GameObject MainPivotGO;
    bool isHidden;

    void SetMainPivotGOActive(bool choice)
    {
        MainPivotGO.SetActiveFast(choice);
    }


    public bool IsShown()
    {
        return MainPivotGO.activeSelf;
    }

    #region Show/hide
    public override void Hide()
    {
        if (MonoSingleton<CreaturePicker>.I.IsCreaturePicking) return;

        // Skipped when already inactive, so a repeated Hide only re-applies the non-interactable
        // state.
        if (MainPivotGO.activeSelf)
        {
            if (verbose) Debug.LogError("HIDDEN AGAIN");

            SetMainPivotGOActive(false);
        }

        SetInteractable(false);
    }

    void SetInteractable(bool choice)
    {
        // Only a null action is replaced, so HandleClick is wired once and kept.
        if (pickButton.action == null)
        {
            pickButton.action = HandleClick;
        }

        pickButton.SetInteractable(choice, genericSetGO: false);

        pickButtonImage.raycastTarget = choice;

        // Every interactability change clears the callback, which is why SetCallback assigns its
        // callback after enabling the button.
        activationCallback = null;
    }

    public override void Show()
    {
        SetMainPivotGOActive(true);
    }
    #endregion show/hide


    // Activation
    Action activationCallback;

    public void SetCallback(Action callback)
    {
        SetInteractable(true);

        activationCallback = callback;
    }

    public void UnsetCallback()
    {
        SetInteractable(false);
    }

    void HandleClick()
    {
        // The callback runs before the panel hides, and the panel stays up while a creature is
        // being picked.
        activationCallback?.Invoke();

        if (!MonoSingleton<CreaturePicker>.I.IsCreaturePicking) 
            Hide();
    }


    #region Global temporary info
    public void ShowTemporaryInfo(bool showScaleBonus = false)
    {
        // Name and notifications are revealed; scale bonuses only when requested and when any
        // exist.
        ShowName();

        ShowNotifications(true);

        ShowScaleBonus(showScaleBonus);
    }

    public void HideTemporaryInfo()
    {
        // During creature picking nothing is hidden; otherwise name, notifications, scale bonuses
        // and the state bar are all turned off.
        if (MonoSingleton<CreaturePicker>.I.IsCreaturePicking) return;

        HideName();
        ShowNotifications(false);
        ShowScaleBonus(false);

        ShowBarState(false);
    }
    #endregion Global temporary info


    #region Pivot tmp
    public Animation TempPivotAnimation;
    ValuedIconUI tempPivotIconUI;

    public void PopupTempPivot(GameElementFeedback gef)
    {
        // The popup instance is fetched and parented once, then reused for later popups through
        // the cached ValuedIconUI.
        if (tempPivotIconUI == null)
        {
            var inst = Game.I.gameElementsInfosController.GetTempPivotAnimation();

            TransformUtils.AssignParent(inst.transform, this.tr);
            inst.name = "PP";

            inst.SetActiveFast(true);

            tempPivotIconUI = inst.GetComponentInChildren<ValuedIconUI>();
        }

        tempPivotIconUI.Assign(gef, InfoType.Name);

        tempPivotIconUI.Pulse(PulseType.Correct);

        // Rewind before Play restarts TempPivotAnimation from its start even if a previous popup
        // is still playing.
        TempPivotAnimation.Rewind();
        TempPivotAnimation.Play();
    }

    #endregion Pivot tmp

    /// <summary>
    /// The state bar joins hover info only with newFoodMechanics on and food not separated from
    /// buildings; notifications are always toggled.
    /// </summary>
    public void ShowHoverInfo(bool choice)
    {
        // state (bar)
        if (GConfig.I.newFoodMechanics && !GConfig.I.foodSeparatedFromBuildings)
            ShowBarState(choice);

        // notifications
        ShowNotifications(choice);
    }
}
