// The game's shared enums. Several index arrays, so their order matters.

/// <summary>
/// A cell's four neighbours: slots 0/2 and 1/3 are the two axes. Left/Right step gridX, Front/Back
/// step gridY.
/// </summary>
public enum ESide
{
	Left,
	Front,
	Right,
	Back,
	Noof
}

/// <summary>
/// The camera's four diagonal views, in the order of WorldScript's remoteOffset.
/// </summary>
public enum ECameraOrientation
{
	PlusZMinusX,
	MinusXMinusZ,
	MinusZPlusX,
	PlusXPlusZ,
	Noof
}

/// <summary>
/// A cube's faces; also the index of the cube's material for that face.
/// </summary>
public enum ECubeSide
{
	PlusX,
	MinusX,
	PlusY,
	MinusY,
	PlusZ,
	MinusZ
}

/// <summary>
/// The first six are the playable colours; White faces never match.
/// </summary>
public enum EColour
{
	Red,
	Green,
	Pink,
	Blue,
	Yellow,
	Orange,
	Black,
	White,
	Cyan
}

public enum EShade
{
	Normal,
	Medium,
	Dark,
	Noof
}

public enum EGameRequirement
{
	Moves,
	Time,
	Score
}

public enum EMusic
{
	ThemeMusic,
	MapMusic
}

/// <summary>
/// Loading comes first: GameControllerScript.Start exits the default state.
/// </summary>
public enum EGameState
{
	Loading,
	Title,
	Normal,
	Options,
	Map,
	LevelEnd
}

public enum ESound
{
	Pickup,
	Click,
	Bark,
	PanelSlide,
	Cube,
	CubeFinish1,
	CubeFinish2,
	CubeFinish3,
	Cube1,
	Cube2,
	Cube3,
	Bomb,
	BombPulse,
	BallDozer,
	BallDozerExplode,
	Match,
	LevelComplete,
	ColourFirst,
	ColourCountdown,
	ColourExplode,
	StripeExplode,
	Fail,
	MoveAchieved,
	TimeAchieved,
	ScoreAchieved,
	AchievementFailed
}

/// <summary>
/// None is the default of CubeScript.createOnDestroy.
/// </summary>
public enum ECubeType
{
	None,
	Normal,
	StripeSpecial,
	ColourSpecial,
	BombSpecial,
	BulldozerSpecial
}

/// <summary>
/// What a cell holds at the start of a level.
/// </summary>
public enum ECellType
{
	Empty,
	Cube,
	StripeSpecial,
	ColourSpecial,
	BombSpecial,
	BulldozerSpecial
}

/// <summary>
/// Default means a colour chosen at random.
/// </summary>
public enum ECellPrimaryColour
{
	Default,
	Red,
	Green,
	Pink,
	Blue,
	Yellow,
	Orange
}

public enum ECellBehaviour
{
	Normal,
	Invalid,
	Ice,
	YellowPaint,
	RedPaint,
	GreenPaint,
	PinkPaint,
	BluePaint,
	OrangePaint
}

public enum EPickup
{
}
