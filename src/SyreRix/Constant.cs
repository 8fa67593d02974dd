/*
 * Enums naming game and screen modes, ruler kinds, dialog modes and city commands.
 */
namespace SyreRix
{
	public enum GameMode
	{
		MainMap,
		CastleIsActive,
		CastleSave,
		CastleLoad,
		WorkerIsActive,
		WorkerMove,
		WorkerBuild,
		WorkerUpgrade,
		WorkerEnd,
		ScreenTitle,
		ScreenVictory,
		ScreenDefeat,
		ScreenLoad
	}

	enum Ruler
	{
		Player,
		PlayerAI,
		Enemy
	}

	public enum DlgMode
	{
		/// <summary>
		/// Main is 0 while the internal dialogs take the values 12 to 16.
		/// </summary>
		Main             = 0,
		InternalPerson   = 12,
		InternalWork     = 13,
		InternalWarning  = 14,
		InternalSearch   = 15,
		InternalHumanResources = 16
	}

	enum CityCommand
	{
		Military,
		Internal,
		External,
		Personal,
		Info,
		Pass
	}
}
