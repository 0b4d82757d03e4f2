/*
 * Sets the system language to German, which the locale data lacks, and checks that English is
 * chosen, that a localized label fills in after one frame, and that GetText formats arguments or
 * returns error strings for an unknown id or a missing argument.
 */
using UnityEngine;
using Xunit;

public class LocaleTests
{
	[Fact]
	public void MenusGetTheirTextsInEnglishWhenTheSystemLanguageIsNotInTheData()
	{
		Run.Fresh();
		Application.systemLanguage = SystemLanguage.German;
		GameManager gm = Run.Start();
		Assert.Contains("Language: English", Run.Log);

		GameObject title = new GameObject("Title", typeof(UILabel));
		title.AddComponent<UILocalizeJALTAVEL>().key = "ID_LOADING";
		Run.Frames(1);
		Assert.Equal("Loading", title.GetComponent<UILabel>().text);

		Locale locale = Locale.GetInstance();
		Assert.Equal("Stars: 4/18", locale.GetText("ID_CHAPTER_STATS_STARS", 4, 18));
		Assert.Equal("ERROR: ID 'ID_NOPE' not found", locale.GetText("ID_NOPE"));
		Assert.Equal("ERROR: ID 'ID_CHAPTER_STATS_STARS' mismatching parameter index", locale.GetText("ID_CHAPTER_STATS_STARS", 4));
		Assert.Equal("Finish under 1:00.00", gm.GetObjectiveText(Objective.UnderParTime, new MapZone { parTimeCached = 60 }));
	}
}
