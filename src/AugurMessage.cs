using System;
using System.Collections;
using System.Collections.Generic;
using Cat.Localization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The augur's choice among the predictions of a vision. PoseChoiceCO shows one button per
/// prediction (children "Option1", "Option2"...) under the text "Title", waits until one is
/// clicked, closes and calls back with the index of the chosen prediction.
/// </summary>
public class AugurMessage : MonoBehaviour
{
    public TextUI titleUI;

    private readonly List<Button> optionButtons = new List<Button>();
    private int chosenIndex = -1;

    public bool IsOpen { get; private set; }

    private void Awake()
    {
        Build();
        if (!IsOpen)
        {
            SetPartsActive(0);
        }
    }

    private void Build()
    {
        if (titleUI == null)
        {
            titleUI = Part("Title").GetOrAddComponent<TextUI>();
        }
    }

    private GameObject Part(string partName)
    {
        Transform t = transform.Find(partName);
        GameObject go = t != null ? t.gameObject : new GameObject(partName);
        go.transform.SetParent(transform, false);
        return go;
    }

    public IEnumerator PoseChoiceCO(List<EventPrediction> predictions, Action<int> onChosen)
    {
        if (predictions == null || predictions.Count == 0)
        {
            yield break;
        }
        Build();
        chosenIndex = -1;
        IsOpen = true;
        gameObject.SetActive(true);

        titleUI.Text = LocalizationEngine.GetText("augur_choice");
        for (int i = 0; i < predictions.Count; i++)
        {
            Button button = OptionButton(i);
            button.GetOrAddComponent<TextUI>().Text = OptionText(predictions[i]);
        }
        SetPartsActive(predictions.Count);

        while (chosenIndex < 0 || chosenIndex >= predictions.Count)
        {
            yield return null;
        }

        int chosen = chosenIndex;
        IsOpen = false;
        SetPartsActive(0);
        onChosen?.Invoke(chosen);
    }

    private Button OptionButton(int index)
    {
        while (optionButtons.Count <= index)
        {
            int optionIndex = optionButtons.Count;
            Button button = Part("Option" + (optionIndex + 1)).GetOrAddComponent<Button>();
            button.onClick.AddListener(() => Choose(optionIndex));
            optionButtons.Add(button);
        }
        return optionButtons[index];
    }

    private void Choose(int index)
    {
        if (IsOpen)
        {
            chosenIndex = index;
        }
    }

    /// <summary>
    /// The event foreseen (or the kind of vision when the event is not known yet) and the days
    /// before it arrives.
    /// </summary>
    private static string OptionText(EventPrediction prediction)
    {
        string what = prediction.Event != null
            ? prediction.Event.GetPrettyName(true)
            : LocalizationEngine.GetText(prediction.IncomingVisionTypeName);
        return $"{what} ({prediction.turnsBeforeArrival})";
    }

    private void SetPartsActive(int optionsShown)
    {
        titleUI.gameObject.SetActive(optionsShown > 0);
        for (int i = 0; i < optionButtons.Count; i++)
        {
            optionButtons[i].gameObject.SetActive(i < optionsShown);
        }
    }
}
