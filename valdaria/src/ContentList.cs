namespace valdaria
{
	/// <summary>
	/// Assets loaded one by one behind the menu's loading bar, so that the menus and the levels
	/// open without waiting on the disk.
	/// </summary>
	public static class ContentList
	{
		public static string[] List =
		{
			"img/main_bg", "img/gamelogo", "img/characters-01", "img/lost", "img/slap_count",
			"img/interface", "img/tooltip", "img/grades", "img/paper",
			"img/bg1-01", "img/bg2-01", "img/bg3-01", "img/bg4-01", "img/bg5-01",
			"AnimTexts/0_1_0", "AnimTexts/0_3_Exp", "AnimTexts/1_0", "AnimTexts/05_1_5",
			"AnimTexts/0_1_0_20pct", "AnimTexts/0_1_0_QuickTo1",
			"snd/ui_move", "snd/ui_valid", "snd/ui_cancel", "snd/tick", "snd/trash", "snd/troll",
			"snd/slap_light_0", "snd/slap_light_1", "snd/slap_light_2", "snd/slap_light_3",
			"snd/slap_med_0", "snd/slap_med_1", "snd/slap_hard_0", "snd/slap_hard_1",
			"snd/dis0", "snd/dis1", "snd/dis2",
		};
	}
}
