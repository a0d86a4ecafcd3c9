#define INFINITE_LIST

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public struct TestChildData{
    public string Title;
    public string Note1;
    public string Note2;

    public TestChildData(string t, string n1, string n2){
        Title = t;
        Note1 = n1;
        Note2 = n2;
    }
}

/// <summary>
/// A row of the list showing a title and two notes.
/// </summary>
public class TestChildItem : RecyclingListViewItem {
    public Text leftText;
    public Text rightText1;
    public Text rightText2;
    /// <summary>
    /// TestChildData is a struct, so the getter returns a copy. The texts refresh only when a whole
    /// value is assigned through the setter.
    /// </summary>
    private TestChildData childData;

    /// <summary>
    /// Getter and setter for the data to be listed.
    /// </summary>
    public TestChildData ChildData {
        get {
            return childData;
        }
        set {
            childData = value;

            // All three Text fields must be assigned before the first value is set.
            leftText.text = childData.Title;
            rightText1.text = childData.Note1;
            rightText2.text = childData.Note2;
        }
    }
}
