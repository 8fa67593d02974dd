/*
 * Drives the game form through its public state and simulated clicks, one test per feature, then
 * checks the mode, map arrays, gold and save files. Most tests call TapNew first, so later asserts
 * measure from the fresh-map values: gold 3000, level 1 and a castle of type 1 on cell 56. Clicks
 * must follow the order the game expects, such as cell, then button, then list row, then OK. A
 * refused step leaves the mode unchanged, and several tests assert this on purpose. The last class
 * checks the A3DX vector helpers without a form.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using A3DX;
using SyreRix;
using Xunit;

/// <summary>
/// One test for each job of the game, clicked through the real form.
/// </summary>
public class JobTests : GameTest
{
	[Fact]
	public void StartOpensTheTitleScreen()
	{
		Assert.Equal( "City of Void" , G.Text );
		Assert.Equal( new Size( 800 , 600 ) , G.ClientSize );
		Assert.Equal( GameMode.ScreenTitle , G.Mode );
		// Shot paints straight into a bitmap, so this colour check needs no screen capture or
		// timer tick.
		Assert.Equal( Color.FromArgb( 0 , 0 , 128 ) , G.Shot().GetPixel( 400 , 300 ) );
	}

	[Fact]
	public void NewGameStartsAFreshMap()
	{
		// These are set before TapNew so that the asserts show a new game overwrites the data and
		// the cell arrays rather than relying on defaults.
		G.Data.Gold = 5;
		G.Data.Level = 4;
		G.Building[ 3 ].Set( 2 , 0 );
		G.Workers[ 3 ].Set( 1 , 0 );
		G.TapNew();
		Assert.Equal( GameMode.MainMap , G.Mode );
		// The fields read month 1, year 1000, gold 3000 and level 1, then four stats at 500 each.
		// The first field is the one TurnEnd advances, as the turn test shows.
		Assert.Equal( "1,1000,3000,1,500,500,500,500" , G.SaveBasicData().ToString() );
		Assert.Equal( 1 , G.Building[ 56 ].Type );
		Assert.Equal( 1 , G.Building[ 56 ].Built );
		Assert.Equal( 0 , G.Building[ 3 ].Type );
		Assert.Equal( 0 , G.Workers[ 3 ].Type );
	}

	[Fact]
	public void ExitEndsTheProgram()
	{
		// The title buttons sit 28 pixels apart at x 400: New at y 272, Load at 300 and Exit at
		// 328.
		G.Tap( 400 , 328 );
		Assert.True( G.IsDisposed );
	}

	[Fact]
	public void LoadFromTheTitleScreen()
	{
		G.Data.Gold = 1234;
		// SaveFile(3) writes the slot that list row 2 reads, since row r maps to save(r + 1).txt,
		// as save4.txt for row 3 shows in the castle save test.
		G.SaveFile( 3 );
		G.Data.Gold = 99;
		G.TapLoad();
		// OK with no row chosen is refused and keeps the load list open.
		G.TapOk();
		Assert.Equal( GameMode.ScreenLoad , G.Mode );
		// Cancel on the title's load list goes back to the title, not to the map.
		G.TapCancel();
		Assert.Equal( GameMode.ScreenTitle , G.Mode );
		G.TapLoad();
		G.TapRow( 2 );
		G.TapOk();
		Assert.Equal( GameMode.MainMap , G.Mode );
		Assert.Equal( 1234 , G.Data.Gold );
	}

	[Fact]
	public void ClickingAHexSelectsItByBandOrCornerTriangle()
	{
		G.TapNew();
		// TapCell aims at the box centre. Cell 30 is column 4, row 2, an even column, so the click
		// lands at (284, 188).
		G.TapCell( 30 );
		Assert.Equal( 30 , G.MouseLocation );
		G.Tap( 80 , 60 );		// right triangle of cell 0
		Assert.Equal( 0 , G.MouseLocation );
		// Cell 14 is column 1, row 1, and its odd column shifts its box down 32, so the box starts
		// at (73, 124). (80, 156) therefore lies 7 pixels in, at mid height.
		G.Tap( 80 , 156 );		// left triangle of cell 14
		Assert.Equal( 14 , G.MouseLocation );
		// A miss keeps the earlier selection instead of clearing it, so 14 survives both taps.
		G.Tap( 20 , 32 );		// corner of cell 0's box, outside the hex
		Assert.Equal( 14 , G.MouseLocation );
		G.Tap( 5 , 5 );
		Assert.Equal( 14 , G.MouseLocation );
	}

	[Fact]
	public void CastleButtonOneHiresAWorker()
	{
		G.TapNew();
		// Cell 56 is column 4, row 4, where TapNew places the castle; selecting it opens the
		// castle menu.
		G.TapCell( 56 );
		Assert.Equal( GameMode.CastleIsActive , G.Mode );
		G.TapButton( 56 , 1 );
		Assert.Equal( 1 , G.Workers[ 56 ].Type );
		// A worker costs 150: 3000 becomes 2850, and the 149 in the second half is one short.
		Assert.Equal( 2850 , G.Data.Gold );
		Assert.Equal( GameMode.MainMap , G.Mode );

		// With a worker standing on cell 56, a tap there opens the worker menu instead, so the
		// worker is removed by hand first.
		G.Workers[ 56 ].Type = 0;
		G.Data.Gold = 149;
		G.TapCell( 56 );
		G.TapButton( 56 , 1 );
		Assert.Equal( 0 , G.Workers[ 56 ].Type );
		Assert.Equal( 149 , G.Data.Gold );
		// The refused hire keeps the castle menu open instead of returning to the map.
		Assert.Equal( GameMode.CastleIsActive , G.Mode );
	}

	[Fact]
	public void CastleButtonTwoSavesASlot()
	{
		G.TapNew();
		G.TapCell( 56 );
		G.TapButton( 56 , 2 );
		Assert.Equal( GameMode.CastleSave , G.Mode );
		G.TapRow( 3 );
		G.TapOk();
		Assert.Equal( GameMode.MainMap , G.Mode );
		string[] lines = File.ReadAllLines( "save4.txt" );
		Assert.Equal( "1,1000,3000,1,500,500,500,500" , lines[ 0 ] );
		Assert.Equal( "1,1,0,0,0,0,0,0" , lines[ 1 + 56 ] );

		G.TapCell( 56 );
		G.TapButton( 56 , 2 );
		// Cancel on the save list returns to the map, not to the castle menu.
		G.TapCancel();
		Assert.Equal( GameMode.MainMap , G.Mode );
	}

	[Fact]
	public void CastleButtonThreeLoadsASlot()
	{
		G.TapNew();
		G.Data.Gold = 777;
		G.Building[ 10 ].Set( 3 , 0 );
		G.Workers[ 12 ].Set( 1 , 0 );
		G.SaveFile( 2 );
		// The second TapNew wipes the values set above, so the asserts can only pass through the
		// slot load.
		G.TapNew();
		G.TapCell( 56 );
		G.TapButton( 56 , 3 );
		Assert.Equal( GameMode.CastleLoad , G.Mode );
		// Row 1 reads save2.txt, the file that SaveFile(2) wrote.
		G.TapRow( 1 );
		G.TapOk();
		Assert.Equal( GameMode.MainMap , G.Mode );
		Assert.Equal( 777 , G.Data.Gold );
		Assert.Equal( 3 , G.Building[ 10 ].Type );
		Assert.Equal( 1 , G.Workers[ 12 ].Type );
	}

	[Fact]
	public void CastleButtonFourEndsTheTurn()
	{
		G.TapNew();
		G.Workers[ 30 ].Set( 1 , 0 );
		// AlreadyMoved is set so that the assert at the end shows the turn clears it.
		G.Workers[ 30 ].AlreadyMoved = 1;
		G.Building[ 10 ].Set( 2 , 0 );
		// Remaining 1 finishes this turn while Remaining 2 only counts down to 1, so both ends of
		// the countdown are checked.
		G.Building[ 10 ].Remaining = 1;
		G.Building[ 11 ].Set( 3 , 0 );
		G.Building[ 11 ].Remaining = 2;
		G.TapCell( 56 );
		G.TapButton( 56 , 4 );
		Assert.Equal( GameMode.MainMap , G.Mode );
		// 50 for the worker and 10 upkeep; the farm finished now yields, the mill does not yet.
		Assert.Equal( "2,1000,2940,1,540,440,490,490" , G.SaveBasicData().ToString() );
		Assert.Equal( 1 , G.Building[ 10 ].Built );
		Assert.Equal( 1 , G.Building[ 11 ].Remaining );
		Assert.Equal( 0 , G.Workers[ 30 ].AlreadyMoved );
	}

	[Fact]
	public void AWorkerMovesOnceATurnWithinThreeSteps()
	{
		G.TapNew();
		G.TapCell( 56 );
		G.TapButton( 56 , 1 );
		G.TapCell( 56 );
		Assert.Equal( GameMode.WorkerIsActive , G.Mode );
		G.TapButton( 56 , 1 );
		Assert.Equal( GameMode.WorkerMove , G.Mode );
		// From cell 56, cell 17 three rows up is reachable, while cell 4, four rows up, and the
		// worker's own cell are not.
		Assert.Equal( 1 , G.MoveLocation[ 17 ] );
		Assert.Equal( 0 , G.MoveLocation[ 4 ] );
		Assert.Equal( 0 , G.MoveLocation[ 56 ] );
		// A tap on an unreachable cell is ignored and move mode stays.
		G.TapCell( 4 );
		Assert.Equal( GameMode.WorkerMove , G.Mode );
		G.TapCell( 17 );
		Assert.Equal( GameMode.MainMap , G.Mode );
		Assert.Equal( 0 , G.Workers[ 56 ].Type );
		Assert.Equal( 1 , G.Workers[ 17 ].Type );
		// The reachable marks are cleared after the move, so cell 30, two rows above the castle,
		// reads 0.
		Assert.Equal( 0 , G.MoveLocation[ 30 ] );

		G.TapCell( 17 );
		// AlreadyMoved blocks a second move this turn, so button 1 leaves the worker menu open.
		G.TapButton( 17 , 1 );
		Assert.Equal( GameMode.WorkerIsActive , G.Mode );
	}

	[Fact]
	public void AWorkerBuildsOnAnEmptyCell()
	{
		G.TapNew();
		G.Workers[ 30 ].Set( 1 , 0 );
		G.TapCell( 30 );
		G.TapButton( 30 , 2 );
		Assert.Equal( GameMode.WorkerBuild , G.Mode );
		// A picked list row reads BuildId[r + 1], so row 1 gives type 3 here and index 0 stays 0.
		Assert.Equal( new[] { 0 , 2 , 3 , 4 , 5 , 6 , 0 , 0 , 0 , 0 } , G.BuildId );
		G.TapCancel();
		Assert.Equal( GameMode.MainMap , G.Mode );
		Assert.Equal( 0 , G.Building[ 30 ].Type );

		G.TapCell( 30 );
		G.TapButton( 30 , 2 );
		G.TapRow( 1 );
		G.TapOk();
		Assert.Equal( GameMode.MainMap , G.Mode );
		Assert.Equal( 3 , G.Building[ 30 ].Type );
		Assert.Equal( 2 , G.Building[ 30 ].Remaining );
		// Type 3 costs 200 and needs two turns, and building uses up the worker's move for the
		// turn.
		Assert.Equal( 2800 , G.Data.Gold );
		Assert.Equal( 1 , G.Workers[ 30 ].AlreadyMoved );
	}

	[Fact]
	public void AWorkerUpgradesAFinishedBuildingOnlyAtItsLevel()
	{
		G.TapNew();
		G.Workers[ 30 ].Set( 1 , 0 );
		G.Building[ 30 ].Set( 2 , 0 );
		G.Building[ 30 ].Built = 1;
		G.TapCell( 30 );
		G.TapButton( 30 , 2 );
		Assert.Equal( GameMode.WorkerUpgrade , G.Mode );
		// At level 1 a finished type 2 offers no upgrade, so BuildId[1], the entry row 0 reads, is
		// 0 and OK changes nothing.
		Assert.Equal( 0 , G.BuildId[ 1 ] );
		G.TapRow( 0 );
		G.TapOk();
		Assert.Equal( 2 , G.Building[ 30 ].Type );
		Assert.Equal( 3000 , G.Data.Gold );
		G.TapCancel();

		// At level 3, type 2 upgrades to type 8 for 400 gold and starts a new two-turn build.
		G.Data.Level = 3;
		G.TapCell( 30 );
		G.TapButton( 30 , 2 );
		G.TapRow( 0 );
		G.TapOk();
		Assert.Equal( GameMode.MainMap , G.Mode );
		Assert.Equal( 8 , G.Building[ 30 ].Type );
		Assert.Equal( 0 , G.Building[ 30 ].Built );
		Assert.Equal( 2 , G.Building[ 30 ].Remaining );
		Assert.Equal( 2600 , G.Data.Gold );
	}

	[Theory]
	[InlineData( 1035 , 2 )]
	[InlineData( 1034 , 1 )]
	public void FourStatsTogetherRaiseTheCityLevel( int stat , int level )
	{
		G.TapNew();
		// Only the four stats are changed. 1035 gives level 2 and 1034 keeps level 1, which pins
		// the boundary on the values set before TurnEnd.
		G.Data.Agriculture = G.Data.Industry = G.Data.Education = G.Data.Religion = stat;
		G.TurnEnd();
		Assert.Equal( level , G.Data.Level );
	}

	[Fact]
	public void ButtonThreeAndARightClickCloseTheMenu()
	{
		G.TapNew();
		G.Workers[ 30 ].Set( 1 , 0 );
		G.TapCell( 30 );
		// Button 3 closes the worker menu and resets CommandWorker to 0.
		G.TapButton( 30 , 3 );
		Assert.Equal( GameMode.MainMap , G.Mode );
		Assert.Equal( 0 , G.CommandWorker );

		G.TapCell( 30 );
		G.TapButton( 30 , 1 );
		// A right click anywhere leaves move mode and wipes every reachable mark, which the assert
		// checks by finding no 1 left in MoveLocation.
		G.Tap( 600 , 500 , MouseButtons.Right );
		Assert.Equal( GameMode.MainMap , G.Mode );
		Assert.DoesNotContain( 1 , G.MoveLocation );
	}

	[Fact]
	public void VictoryAndDefeatScreensReturnToTheTitle()
	{
		G.TapNew();
		// A type 7 building finishing on this turn ends the game in victory.
		G.Building[ 20 ].Set( 7 , 0 );
		G.Building[ 20 ].Remaining = 1;
		G.TurnEnd();
		Assert.Equal( GameMode.ScreenVictory , G.Mode );
		// On the victory and defeat screens any click returns to the title, whichever cell it
		// hits.
		G.TapCell( 20 );
		Assert.Equal( GameMode.ScreenTitle , G.Mode );

		G.Mode = GameMode.ScreenDefeat;
		G.TapCell( 20 );
		Assert.Equal( GameMode.ScreenTitle , G.Mode );
	}

	[Fact]
	public void TheTimerRepaintsMapMenusListsAndStatusBar()
	{
		int paints = 0;
		G.Paint += ( s , e ) => paints++;
		G.TapNew();
		G.TapCell( 56 );
		G.TapButton( 56 , 1 );
		G.TapCell( 56 );
		DateTime t = DateTime.Now;
		// DoEvents lets the form's timer ticks run while the test waits. More than one paint in
		// 300 ms shows that the timer repaints without any input.
		while( ( DateTime.Now - t ).TotalMilliseconds < 300 )
			Application.DoEvents();
		Assert.True( paints > 1 );

		// The worker was tapped again, so the worker on the castle and its open menu are both
		// drawn.
		Bitmap b = G.Shot();
		Assert.Equal( Color.FromArgb( 30 , 144 , 255 ) , b.GetPixel( 284 , 316 ) );	// worker on the castle
		Assert.Equal( Color.FromArgb( 255 , 140 , 0 ) , b.GetPixel( 263 , 270 ) );	// worker menu
		Assert.Equal( Color.FromArgb( 47 , 79 , 79 ) , b.GetPixel( 50 , 17 ) );		// status bar
		Assert.Equal( Color.FromArgb( 255 , 255 , 255 ) , b.GetPixel( 192 , 10 ) );	// last digit of the gold
		// Button 2 of the worker menu opens a list dialog, whose panel and Cancel button are
		// checked next.
		G.TapButton( 56 , 2 );
		b = G.Shot();
		Assert.Equal( Color.FromArgb( 72 , 61 , 139 ) , b.GetPixel( 250 , 190 ) );	// list dialog
		Assert.Equal( Color.FromArgb( 178 , 34 , 34 ) , b.GetPixel( 500 , 390 ) );	// its Cancel button
	}

	[Fact]
	public void SaveAndLoadFileUseSaveTxt()
	{
		G.TapNew();
		G.Data.Gold = 4321;
		G.Workers[ 7 ].Set( 1 , 0 );
		G.Building[ 8 ].Set( 5 , 0 );
		G.Building[ 8 ].Remaining = 2;
		// Save and LoadFile use the fixed save.txt rather than a numbered slot, and the TapNew
		// between them makes the load observable.
		G.Save();
		G.TapNew();
		G.LoadFile();
		Assert.Equal( 4321 , G.Data.Gold );
		Assert.Equal( 1 , G.Workers[ 7 ].Type );
		Assert.Equal( 5 , G.Building[ 8 ].Type );
		Assert.Equal( 2 , G.Building[ 8 ].Remaining );
	}
}

public class A3dxTests
{
	[Fact]
	public void ProjectTransformAndTriangleHit()
	{
		Assert.Equal( new Point( 600 , 150 ) , new A3DXVECTOR3( 1 , 1 , 2 ).Project( (float)Math.PI / 2 , 800 , 600 ) );
		// Fractions are cut, not rounded: 3.7 and 4.2 at z 0 give (3, 4).
		Assert.Equal( new Point( 3 , 4 ) , new A3DXVECTOR3( 3.7f , 4.2f , 0 ).Project( 1 , 800 , 600 ) );

		// Each row makes one coordinate and _14, _24 and _34 add an offset: x = 2·1 + 1·2 + 5 = 9,
		// y = 1·2 − 1 = 1, z = 1·3 + 3 = 6.
		A3DXMATRIX m = new A3DXMATRIX { _11 = 2 , _12 = 1 , _22 = 1 , _33 = 1 , _14 = 5 , _24 = -1 , _34 = 3 };
		A3DXVECTOR3 v = new A3DXVECTOR3( 1 , 2 , 3 ).Transform( m );
		Assert.Equal( new[] { 9f , 1f , 6f } , new[] { v.x , v.y , v.z } );

		A3DXVECTOR3 a = new A3DXVECTOR3( 0 , 0 , 0 );
		A3DXVECTOR3 b = new A3DXVECTOR3( 10 , 0 , 0 );
		A3DXVECTOR3 c = new A3DXVECTOR3( 0 , 10 , 0 );
		// (2, 2) lies inside and (6, 6) lies past the edge from b to c. (5, 0) sits on the edge
		// from a to b and counts as outside.
		Assert.Equal( 1 , a.PointInsideTriangle2D( new Point( 2 , 2 ) , b , c ) );
		Assert.Equal( 0 , a.PointInsideTriangle2D( new Point( 6 , 6 ) , b , c ) );
		Assert.Equal( 0 , a.PointInsideTriangle2D( new Point( 5 , 0 ) , b , c ) );
	}
}
