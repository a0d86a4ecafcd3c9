/*
 * Shows one scale as a two-sided gauge. A value above zero fills the right gauge, a value below
 * zero fills the left, and the magnitude is printed on a spawned tick. Initialise must run first:
 * it spawns the tick and copies the gauge materials. SetScale then stores the definition, spawns
 * the two gem value widgets under their pivots and calls SetValue with the starting threat. Enter
 * shows the value text, and Exit restores it to the ALWAYS_SHOW_VALUE setting and hides both gem
 * widgets.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ScaleBalanceGuiInstance : InteractableUIElement
{
    /// <summary>
    /// TESTING turns on keyboard control of the value in Update. When ALLOW_TOOLTIP is off,
    /// Initialise removes the tooltip and event trigger components.
    /// </summary>
    private static bool TESTING = false;
    private static bool ALLOW_TOOLTIP = false;
    private static bool ALWAYS_SHOW_VALUE = true;
    public Image positiveScaleImage;
    public Image negativeScaleImage;
    public GameObject positiveScaleBar;
    public GameObject negativeScaleBar;
    public Transform tickTr;

    public TextUI popUpTextUI;
    public GameObject popUpTextGo;

    private ScaleDefinition scale;

    public GameObject tickPrefab;
    public GameObject defensePrefab;

    public Transform tickTrPivot;

    /// <summary>
    /// These are created by SetScale and stay null until then, which is why Initialise and Exit
    /// check them before hiding.
    /// </summary>
    private DefenseValueUI gemValueUIForRising;
    private DefenseValueUI gemValueUIForLowering;

    public Image rightGaugeSR;
    public Image leftGaugeSR;
    public Transform gemRisePivot;
    public Transform gemLowerPivot;

    public void Initialise()
    {
        tickTr = Instantiate(tickPrefab).transform;

        // Both the value text and its widget are looked up inside the tick prefab, so the prefab
        // must contain a DefenseValueUI and a TextUI.
        popUpTextGo = tickTr.GetComponentInChildren<DefenseValueUI>().gameObject;
        popUpTextUI = tickTr.GetComponentInChildren<TextUI>();
        tickTr.SetParent(transform);
        tickTr.localScale = Vector3.one;
        tickTr.localPosition = Vector3.zero;

        tickTr.GetComponentInChildren<DefenseValueUI>().Initialise();

        if(!ALLOW_TOOLTIP)
        {
            Destroy(GetComponent<OhTooltip>());
            Destroy(GetComponent<EventTrigger>());
        }

        popUpTextGo.SetActive(ALWAYS_SHOW_VALUE);

        if(gemValueUIForRising)
            gemValueUIForRising.SetActive(false);
        if(gemValueUIForLowering)
            gemValueUIForLowering.SetActive(false);
        
        if(rightGaugeSR)
            rightGaugeSR.material = new Material(rightGaugeSR.material); //Duplicate material to avoid setting it for all shaders.
        if(leftGaugeSR)
            leftGaugeSR.material = new Material(leftGaugeSR.material);
    }

    /// <summary>
    /// A debug value, changed only by the arrow and digit keys while TESTING is set.
    /// </summary>
    int test_value = 0;

    public override void Update()
    {
        if(TESTING)
        {
            if(Input.GetKeyDown(KeyCode.UpArrow))
                test_value++;
            if(Input.GetKeyDown(KeyCode.DownArrow))
                test_value--;
            if(Input.GetKeyDown(KeyCode.Alpha0))
                test_value = 0;
            if(Input.GetKeyDown(KeyCode.Alpha1))
                test_value = -10;
            if(Input.GetKeyDown(KeyCode.Alpha2))
                test_value = 10;

            SetValue(test_value);
        }
        base.Update();
    }

    public override void Enter()
    {
        base.Enter();
        popUpTextGo.SetActive(ALWAYS_SHOW_VALUE ? true : true);
    }

    public override void Exit()
    {
        base.Exit();
        popUpTextGo.SetActive(ALWAYS_SHOW_VALUE);
        if(gemValueUIForRising)
            gemValueUIForRising.SetActive(false);
        if(gemValueUIForLowering)
            gemValueUIForLowering.SetActive(false);
    }

    public void SetScale(ScaleDefinition scale)
    {
        this.scale = scale;
        positiveScaleImage.sprite = scale.goodSprite;
        negativeScaleImage.sprite = scale.badSprite;


        GameObject newObject; 
        newObject = Instantiate(defensePrefab);
        newObject.transform.SetParent(gemLowerPivot);
        newObject.transform.localScale = Vector3.one;
        newObject.transform.localPosition = Vector3.zero;
        gemValueUIForLowering = newObject.GetComponentInChildren<DefenseValueUI>();
        gemValueUIForLowering.Initialise();
        gemValueUIForLowering.Hide();

        newObject = Instantiate(defensePrefab);
        newObject.transform.SetParent(gemRisePivot);
        newObject.transform.localScale = Vector3.one;
        newObject.transform.localPosition = Vector3.zero;
        gemValueUIForRising = newObject.GetComponentInChildren<DefenseValueUI>();
        gemValueUIForRising.Initialise();
        gemValueUIForRising.Hide();

        SetValue(scale.StartThreat);

        if(gemValueUIForLowering)
            gemValueUIForLowering.iconUI.sprite = scale.GetGemSpriteForLowering();

        if(gemValueUIForRising)
            gemValueUIForRising.iconUI.sprite = scale.GetGemSpriteForRising();

        ConnectToAgepedia(scale, InfoType.Name);
    }

    /// <summary>
    /// Requires SetScale to have run first, since the widget is created there.
    /// </summary>
    public void SetDefenseValueForLowering(int v)
    {
        gemValueUIForLowering.Set(v);
    }

    public void SetDefenseValueForRising(int v)
    {
        gemValueUIForRising.Set(v);
    }

    public void SetValue(int v)
    {
        // Both halves are scaled by the same span, from scale.Min up to Config.MAX_SCALE_VALUE.
        // For example, with a span of 20, v = 5 gives positive 0.25 and negative 0, so the right
        // gauge gets _Cutoff 0.75 and the left stays at 1.
        float max_denominator = Config.MAX_SCALE_VALUE - scale.Min;
        // Needs Initialise (for tickTr and popUpTextUI) and a stored scale. The text shows only
        // the magnitude, so 5 and -5 print the same and only the gauges carry the sign.
        tickTr.transform.position = tickTrPivot.position;
        popUpTextUI.Text = string.Format("{0}", Mathf.Abs(v));
        float positive_value = Mathf.Max(0f, v/max_denominator);
        float negative_value = Mathf.Max(0f, -v/max_denominator);

        rightGaugeSR.color = scale.plusColor;
        MaterialPropUtils.SetMaterialFloat(rightGaugeSR, "_Cutoff", 1f - positive_value);
        // Only the left gauge is optional; rightGaugeSR is used above without a check.
        if(leftGaugeSR)
            MaterialPropUtils.SetMaterialFloat(leftGaugeSR, "_Cutoff", 1f - negative_value);
    }
}
