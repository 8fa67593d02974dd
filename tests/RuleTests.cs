/*
 * Checks the limits the game enforces, all through the same form: turn yields and caps, the losing
 * conditions, build cost and stat requirements, a move onto the castle and a missing save slot.
 * Each test starts with TapNew, then sets values just at or just past one limit, so each assert
 * pins a single boundary.
 */
using SyreRix;
using Xunit;

/// <summary>
/// The rules that the jobs rest on: turn accounting, the ends of the game, build lists, moves and slots.
/// </summary>
public class RuleTests : GameTest
{
	[Fact]
	public void TurnEndPaysYieldsChargesUpkeepByLevelAndClamps()
	{
		G.TapNew();
		G.Building[ 11 ].Set( 3 , 0 );
		G.Building[ 11 ].Built = 1;
		// Both values sit 10 under their caps, so the turn's yield overflows them: gold stops at
		// 50000 and industry at 10000.
		G.Data.Gold = 49990;
		G.Data.Industry = 9990;
		G.TurnEnd();
		Assert.Equal( 50000 , G.Data.Gold );
		Assert.Equal( 10000 , G.Data.Industry );
		Assert.Equal( 465 , G.Data.Agriculture );
		Assert.Equal( 490 , G.Data.Education );

		// At level 3, upkeep grows: education drops 90 instead of 10, and gold falls from 50000 to
		// 49940 even with the finished type 3 building.
		G.Data.Level = 3;
		G.TurnEnd();
		Assert.Equal( 400 , G.Data.Education );
		Assert.Equal( 49940 , G.Data.Gold );
	}

	/// <summary>
	/// The last row sits one past each losing limit and survives: gold 11, stats at 110 and month
	/// 11 of 1009. The rows above lose with gold 10, any one stat at 109, or month 12.
	/// </summary>
	[Theory]
	[InlineData( 10 , 500 , 500 , 500 , 500 , 1 , GameMode.ScreenDefeat )]
	[InlineData( 3000 , 109 , 500 , 500 , 500 , 1 , GameMode.ScreenDefeat )]
	[InlineData( 3000 , 500 , 109 , 500 , 500 , 1 , GameMode.ScreenDefeat )]
	[InlineData( 3000 , 500 , 500 , 109 , 500 , 1 , GameMode.ScreenDefeat )]
	[InlineData( 3000 , 500 , 500 , 500 , 109 , 1 , GameMode.ScreenDefeat )]
	[InlineData( 3000 , 500 , 500 , 500 , 500 , 12 , GameMode.ScreenDefeat )]
	[InlineData( 11 , 110 , 110 , 110 , 110 , 11 , GameMode.MainMap )]
	public void TurnEndLosesOnGoldAStatOrTheYear1010( int gold , int agriculture , int industry , int education , int religion , int month , GameMode mode )
	{
		G.TapNew();
		G.Data.Gold = gold;
		G.Data.Agriculture = agriculture;
		G.Data.Industry = industry;
		G.Data.Education = education;
		G.Data.Religion = religion;
		G.Data.Month = month;
		G.Data.Year = 1009;
		G.TurnEnd();
		Assert.Equal( mode , G.Mode );
	}

	[Fact]
	public void AnUnaffordableBuildIsRefused()
	{
		G.TapNew();
		G.Data.Gold = 299;
		G.Workers[ 30 ].Set( 1 , 0 );
		G.TapCell( 30 );
		G.TapButton( 30 , 2 );
		// Row 2 reads BuildId[3], type 4, which costs more than the 299 held, so the list stays
		// open.
		G.TapRow( 2 );
		G.TapOk();
		Assert.Equal( GameMode.WorkerBuild , G.Mode );
		Assert.Equal( 0 , G.Building[ 30 ].Type );
		Assert.Equal( 299 , G.Data.Gold );
	}

	[Fact]
	public void TypeSevenIsListedOnlyWhenEveryStatIsAbove4900()
	{
		G.TapNew();
		G.Data.Agriculture = G.Data.Industry = G.Data.Education = G.Data.Religion = 4901;
		G.Workers[ 30 ].Set( 1 , 0 );
		G.Workers[ 31 ].Set( 1 , 0 );
		G.TapCell( 30 );
		G.TapButton( 30 , 2 );
		// Row 5 reads BuildId[6], which holds type 7 only when every stat is above 4900. It costs
		// 1000 and takes three turns.
		G.TapRow( 5 );
		G.TapOk();
		Assert.Equal( 7 , G.Building[ 30 ].Type );
		Assert.Equal( 3 , G.Building[ 30 ].Remaining );
		Assert.Equal( 2000 , G.Data.Gold );

		// One stat at exactly 4900 drops type 7 from the list, leaving BuildId[6] at 0.
		G.Data.Religion = 4900;
		G.TapCell( 31 );
		G.TapButton( 31 , 2 );
		Assert.Equal( 0 , G.BuildId[ 6 ] );
	}

	[Fact]
	public void MovingOntoTheCastleDismissesAndLeavingAbandonsABuilding()
	{
		G.TapNew();
		G.Workers[ 43 ].Set( 1 , 0 );
		G.Building[ 43 ].Set( 2 , 0 );
		G.Building[ 43 ].Remaining = 1;
		G.TapCell( 43 );
		G.TapButton( 43 , 1 );
		// Cell 43 is one row above the castle. Stepping onto the castle removes the worker, and
		// the unfinished building it left on cell 43 goes too, while the castle stays.
		G.TapCell( 56 );
		Assert.Equal( GameMode.MainMap , G.Mode );
		Assert.Equal( 0 , G.Workers[ 43 ].Type );
		Assert.Equal( 0 , G.Workers[ 56 ].Type );
		Assert.Equal( 0 , G.Building[ 43 ].Type );
		Assert.Equal( 1 , G.Building[ 56 ].Type );
	}

	[Fact]
	public void AMissingSlotFileKeepsTheGame()
	{
		G.TapNew();
		G.Data.Gold = 1111;
		G.Mode = GameMode.ScreenTitle;
		G.TapLoad();
		// Row 8 reads save9.txt, which no test writes, so the load changes nothing and play
		// resumes on the map.
		G.TapRow( 8 );
		G.TapOk();
		Assert.Equal( GameMode.MainMap , G.Mode );
		Assert.Equal( 1111 , G.Data.Gold );
	}
}
