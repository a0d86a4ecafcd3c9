/// <summary>
/// Holds one feedback row: an icon, a text, optional numbers, prefix parts and click actions. Icon
/// prefers the IGEDFeedback source over the stored sprite, while Text prefers an existing key, then
/// the source's name, then an empty string. Each constructor fills a different subset of fields,
/// and any field it skips keeps its default. Blank builds an empty placeholder that is marked with
/// blank.
/// </summary>
public class GameElementFeedback
{
	public IGEDFeedback fed;
	public ToggledInt value;
	private UnityEngine.Sprite sprite;
	public UnityEngine.Sprite innerSprite;
	public ToggledInt additionalNumber;
	public int showSign = 0;
	public System.Action sideAction;
	public System.Action mainAction;
	public LocKey key, tpKey;
	public bool withPrefix;
	public LocKey prefixKey;
	public UnityEngine.Sprite prefixSprite;
	public bool blank;

	public UnityEngine.Sprite Icon
	{
		get
		{
			if (fed != null) return fed.SpecificIcon;
			return sprite;
		}
	}

	public string Text
	{
		get
		{
			if (key.Exists) return key.Text;
			if (fed != null) return fed.GetPrettyName();
			return string.Empty;
		}
	}

	public GameElementFeedback(IGEDFeedback fed, LocKey tpKey = default(LocKey), int additionalNumber = 0, System.Action mainAction = null, System.Action sideAction = null)
	{
		this.fed = fed;
		// new ToggledInt() is the struct default, so value starts switched off here, while
		// additionalNumber is switched on even when it is 0.
		this.value = new ToggledInt();
		this.tpKey = tpKey;
		this.additionalNumber = new ToggledInt(additionalNumber);
		this.mainAction = mainAction;
		this.sideAction = sideAction;
	}

	/// <summary>
	/// This constructor leaves additionalNumber at its default, which is switched off.
	/// </summary>
	public GameElementFeedback(IGEDFeedback fed, int value, LocKey tpKey)
	{
		this.fed = fed;
		this.value = new ToggledInt(value);
		this.tpKey = tpKey;
	}

	public GameElementFeedback(IGEDFeedback fed, LocKey tpKey, bool withPrefix, UnityEngine.Sprite prefixSprite, LocKey prefixKey)
	{
		this.fed = fed;
		this.value = new ToggledInt();
		this.tpKey = tpKey;
		this.withPrefix = withPrefix;
		this.prefixSprite = prefixSprite;
		this.prefixKey = prefixKey;
	}

	public GameElementFeedback(UnityEngine.Sprite sprite, LocKey key, LocKey tpKey, int additionalNumber = 0)
	{
		this.sprite = sprite;
		this.key = key;
		this.value = new ToggledInt();
		this.tpKey = tpKey;
		this.additionalNumber = new ToggledInt(additionalNumber);
	}

	/// <summary>
	/// Both keys are new LocKey() and the number is 0, so only the sprite carries content.
	/// </summary>
	public GameElementFeedback(UnityEngine.Sprite sprite) : this(sprite, new LocKey(), new LocKey(), 0)
	{
	}

	public GameElementFeedback(UnityEngine.Sprite sprite, LocKey key, LocKey tpKey, bool withPrefix, UnityEngine.Sprite prefixSprite, LocKey prefixKey)
	{
		this.sprite = sprite;
		this.key = key;
		this.value = new ToggledInt();
		this.tpKey = tpKey;
		this.withPrefix = withPrefix;
		this.prefixSprite = prefixSprite;
		this.prefixKey = prefixKey;
	}

	public GameElementFeedback(UnityEngine.Sprite sprite, int value, LocKey key, LocKey tpKey, int showSign = 0)
	{
		this.sprite = sprite;
		this.key = key;
		this.value = new ToggledInt(value);
		this.tpKey = tpKey;
		this.showSign = showSign;
	}

	public GameElementFeedback(UnityEngine.Sprite sprite, ToggledInt value, LocKey key, LocKey tpKey)
	{
		this.sprite = sprite;
		this.key = key;
		this.value = value;
		this.tpKey = tpKey;
	}

	public static GameElementFeedback Blank()
	{
		// fed and sprite both stay null, so Icon returns null.
		return new GameElementFeedback(null) { blank = true };
	}

}

/// <summary>
/// Pairs a bool with an on flag; default(ToggledBool) is off, and the constructor always switches
/// it on.
/// </summary>
[System.Serializable]
public struct ToggledBool
{
	public bool on;
	public bool v;
	public bool off { get { return !on; } }
	public ToggledBool(bool v)
	{
		on = true;
		this.v = v;
	}
}

[System.Serializable]
public struct ToggledInt
{
	public bool on;
	public int v;
	public ToggledInt(int _v)
	{
		on = true;
		v = _v;
	}

	/// <summary>
	/// Lets a caller keep a number while marking it off, which the int-only constructor cannot do.
	/// </summary>
	public ToggledInt(bool _on, int _v)
	{
		on = _on;
		v = _v;
	}
}
