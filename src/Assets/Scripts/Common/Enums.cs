// Spider ids: the indices of SpiderService.activeSpiders (0 is the vanilla spider).
public enum Spiders
{
	Friendly1 = 1,
	Catchy = 2,
	Challenge = 3,
	King = 4
}

// Values of the panels' "UIAnimation" and the menu camera's "MenuAnimation" parameters.
public enum UIAnimations
{
	Leaderboard_MainMenu = 1
}

public enum SceneTransitions
{
	LeaderboardToMenu = 0
}

public enum UI_ANIMATIONS
{
	ONCLICK_MAIN_MENU = 6
}

public enum MENU_ANIMATION
{
	ENTER_MAIN_MENU = 0
}

// The value SpiderService.activeSpiders holds for an unlocked spider.
public enum ITEM_STATUS
{
	USED = 1
}
