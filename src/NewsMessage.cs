/*
 * Collects localized news entries from the current unique version down to version 23 and shows
 * them newest first in a message panel.
 */
using System.Text;
using Cat.Localization;
using UnityEngine;

public class NewsMessage : MessagePanel
{
	private static NewsMessage _instance;
	public static NewsMessage I => _instance;

	public TextUI textUI;

	private const int newsFromUniqueVersion = 23;

	public override void Awake()
	{
		_instance = this;
		base.Awake();
	}

	public int GetLatestNewsVersion()
	{
		for (var i = VersionChecker.UNIQUE_VERSION_NONEXPERIMENTAL; i >= newsFromUniqueVersion; i--)
		{
			// Keys are zero-padded to four digits, so version 25 looks up "news_0025".
			var newsKey = "news_" + i.ToString().PadLeft(4, '0');
			var str = LocalizationEngine.GetTextOrNone(newsKey);

			if (!str.IsNullOrEmpty())
			{
				return i;
			}
		}
		
		// Falls back to 23 when no entry has text, including version 23 itself.
		return newsFromUniqueVersion;
    }

    public void OpenWith()
	{
		var sb = new StringBuilder();
		for (var i = VersionChecker.UNIQUE_VERSION_NONEXPERIMENTAL; i >=  newsFromUniqueVersion; i--)
		{
			var newsKey = "news_" + i.ToString().PadLeft(4, '0');
			var str = LocalizationEngine.GetTextOrNone(newsKey);

			if (!str.IsNullOrEmpty())
            {
				// Each entry is followed by a signature line and blank lines.
				sb.AppendLine(str + "\n           --- Robin\n\n");
			}
		}

		textUI.Text = $"{sb}";

		OpenMenu();
	}
}
