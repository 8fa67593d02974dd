using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using SyreRix;
using Xunit;

[assembly: CollectionBehavior( DisableTestParallelization = true )]

/// <summary>
/// The real form, shown so that Load fills Info, clicked the way a player clicks it.
/// </summary>
public class Game : SisterCities
{
	public Game()
	{
		Show();
	}

	public void Tap( int x , int y , MouseButtons b = MouseButtons.Left )
	{
		Cursor.Position = PointToScreen( new Point( x , y ) );
		OnMouseClick( new MouseEventArgs( b , 1 , x , y , 0 ) );
	}

	// The centre of cell n, and button k (1 to 5) of the menu over it.
	public void TapCell( int n )
	{
		int x = n % 13;
		Tap( 15 + 58 * x + 37 , 28 + 64 * ( n / 13 ) + ( x % 2 == 0 ? 0 : 32 ) + 32 );
	}

	public void TapButton( int n , int k )
	{
		int x = n % 13;
		Tap( 15 + 58 * x + 32 * ( k - 1 ) + 16 , 28 + 64 * ( n / 13 ) + ( x % 2 == 0 ? 0 : 32 ) - 14 );
	}

	public void TapRow( int r )	{ Tap( 330 , 213 + 14 * r ); }
	public void TapOk()			{ Tap( 435 , 385 ); }
	public void TapCancel()		{ Tap( 505 , 385 ); }
	public void TapNew()		{ Tap( 400 , 272 ); }
	public void TapLoad()		{ Tap( 400 , 300 ); }

	public Bitmap Shot()
	{
		Bitmap b = new Bitmap( 800 , 600 );
		using( Graphics g = Graphics.FromImage( b ) )
			OnPaint( new PaintEventArgs( g , new Rectangle( 0 , 0 , 800 , 600 ) ) );
		return b;
	}
}

/// <summary>
/// Each test gets a new form; save files written in the working folder are removed after it.
/// </summary>
public abstract class GameTest : IDisposable
{
	protected readonly Game G = new Game();

	public void Dispose()
	{
		G.Dispose();
		foreach( string f in Directory.GetFiles( "." , "save*.txt" ) )
			File.Delete( f );
	}
}
