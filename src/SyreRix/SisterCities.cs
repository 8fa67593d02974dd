/*
 * Runs a turn-based city-building game in a Windows Forms window on a 13×8 hex grid whose cells
 * are numbered y*13+x, so every per-cell array holds 104 entries. Each click goes to
 * ZodiacForm_MouseClick, which dispatches on Mode to the castle, worker, build, save and load
 * handlers. Those handlers change the shared Mode, Command* flags, MouseLocation and the Building,
 * Workers and Data state. ZodiacForm_Paint redraws from that same state on every timer tick, and
 * Render records the selected cell that the command icons are drawn above. Ending a turn from the
 * castle runs TurnEnd, which applies worker costs, building yields and upkeep, then decides
 * victory or defeat; SaveFile and LoadFile keep games in comma-separated text files.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using A3DX;

namespace SyreRix
{
public class SisterCities : Form
{
	#region Global Variable Area
		/// <summary>
		/// CASTLE_* values are the icon slot numbers PointInsideSmallRectangle returns for the
		/// castle's command bar: slot 1 hires a worker, 2 opens save, 3 opens load, 4 ends the
		/// turn.
		/// </summary>
		private 			const int 			CASTLE_CREATE		= 1;
		private 			const int 			CASTLE_SAVE			= 2;
		private 			const int 			CASTLE_LOAD			= 3;
		private 			const int 			CASTLE_END			= 4;

		/// <summary>
		/// Indexes into Sprites; the constructor loads slots 0 to 6 and 15 by plain number and the
		/// rest through these constants.
		/// </summary>
		private				const int			SPR_GROUND			= 7;
		private				const int			SPR_BUILDING		= 8;
		private				const int			SPR_CASTLE_CMD		= 9;
		private				const int			SPR_WORKER			= 10;
		private				const int			SPR_WORKER_CMD		= 11;
		private				const int			SPR_BUILD_DIALOG	= 12;
		private				const int			SPR_BUILD_TEXT		= 13;
		private				const int			SPR_BUILD_BUTTON	= 14;
		private				const int			SPR_TITLE			= 16;
		private				const int			SPR_VICTORY			= 17;
		private				const int			SPR_DEFEAT			= 18;
		private				const int			SPR_DIALOG_INFO		= 19;

		private				System.ComponentModel.IContainer	components;

		private				GameTimer			GTimer			= new GameTimer();
		/// <summary>
		/// Twenty slots, indexes 0 to 19, all filled by the constructor before the first paint.
		/// </summary>
		private				Sprite[]			Sprites			= new Sprite[20];

		//Save Structure for player's data
		public  struct GameData
		{
			/// <summary>
			/// Level starts at 1 and rises in TurnEnd through CheckLevelReq; it limits which Info
			/// entries can be built.
			/// </summary>
			public				int				Level;
			public				int				Month;
			public				int				Year;
			public				int				Gold;
			public				int				Agriculture;
			public				int				Industry;
			public				int				Education;
			public				int				Religion;

			/// <summary>
			/// Months run 1 to 12, so month 12 becomes 13, wraps to 1 and moves Year on by one.
			/// </summary>
			public void Time()
			{
				Month++;

				if( Month == 13 )
				{
					Month = 1;
					Year++;
				}
			}

			/// <summary>
			/// Adds signed deltas with no clamping; TurnEnd calls CheckBounds after all of a turn's
			/// changes to pull values back into range.
			/// </summary>
			public void Add( int Gold , int Agriculture , int Industry , int Education , int Religion )
			{
				this.Gold			+= Gold;
				this.Agriculture	+= Agriculture;
				this.Industry		+= Industry;
				this.Education		+= Education;
				this.Religion		+= Religion;
			}

			/// <summary>
			/// Clamps Gold to 0..50000 and each stat to 0..10000; because any negative gold becomes
			/// exactly 0, overspending is caught by CheckGameEnd's Gold == 0 test.
			/// </summary>
			public void CheckBounds()
			{
				if( Gold < 0 ) Gold = 0;
				if( Gold > 50000 ) Gold = 50000;
				if( Agriculture < 0 ) Agriculture = 0;
				if( Agriculture > 10000 ) Agriculture = 10000;
				if( Industry < 0 ) Industry = 0;
				if( Industry > 10000 ) Industry = 10000;
				if( Education < 0 ) Education = 0;
				if( Education > 10000 ) Education = 10000;
				if( Religion < 0 ) Religion = 0;
				if( Religion > 10000 ) Religion = 10000;
			}
		};

		/// <summary>
		/// Index of the last clicked map cell; a click that misses every hex leaves it unchanged,
		/// and the castle and worker commands act on this cell.
		/// </summary>
		public		int						MouseLocation;
		/// <summary>
		/// GridLocation holds ground sprite frames read by Render; MoveLocation holds 1 for cells a
		/// selected worker can reach, set by CalculateGridMove and cleared by ClearMove.
		/// </summary>
		public		int[]					GridLocation = new int[104];
		public		int[]					MoveLocation = new int[104];
		public		int[]					MakeLocation = new int[104];

		public struct Worker
		{
			/// <summary>
			/// Type above zero means a worker stands on the cell; InBounds and the move code treat
			/// such cells as occupied.
			/// </summary>
			public			int			Type;
			public			int			Flag;
			/// <summary>
			/// AlreadyMoved and AlreadyBuilt are set to 1 when the worker acts and reset to 0 on
			/// every cell at the start of each TurnEnd.
			/// </summary>
			public			int			AlreadyMoved;	
			public			int			AlreadyBuilt;	
			public			int			AlreadyModified;	

			public void Set( int Type , int Flag )
			{
				this.Type = Type;
				this.Flag = Flag;
			}
		};
		/// <summary>
		/// One entry per cell; Type 0 is empty ground, 1 is the castle placed on cell 56, and any
		/// other value is an index into Info.
		/// </summary>
		public		Build[]				Building		= new Build[104];
		public struct Build
		{
			public			int			Type;
			public			int			Flag;
			public			int			Level;
			/// <summary>
			/// Built 1 makes TurnEnd pay this type's Info yields each turn; Remaining counts turns
			/// left, and an overlay is drawn while it is above zero.
			/// </summary>
			public			int			Built;
			public			int			Remaining;

			public void Set( int Type , int Flag )
			{
				this.Type = Type;
				this.Flag = Flag;
			}
		};
		public		Worker[]			Workers			= new Worker[104];
		/// <summary>
		/// Fixed data per building type, indexed by Type; as filled in ZodiacForm_Load each entry's
		/// Type equals its index. UpgradeFrom 0 means it goes on empty ground, otherwise it names
		/// the type it replaces, and Level is the minimum city level.
		/// </summary>
		public struct InfoBuild
		{
			public			int			Type;
			public			int			Level;
			public			int			UpgradeFrom;
			public			int			TimeToBuild;
			public			int			CostToBuild;
			/// <summary>
			/// Gold through Religion are per-turn amounts TurnEnd adds while a building of this
			/// type is Built.
			/// </summary>
			public			int			Gold;
			public			int			Agriculture;
			public			int			Industry;
			public			int			Education;
			public			int			Religion;

			public void Set( int Type , int Level , int UpgradeFrom , int TimeToBuild ,
				                int CostToBuild , int Gold , int Agriculture , int Industry ,
								int Education , int Religion )
			{
				this.Type			= Type;
				this.Level			= Level;
				this.UpgradeFrom	= UpgradeFrom;
				this.TimeToBuild	= TimeToBuild;
				this.CostToBuild	= CostToBuild;
				this.Gold			= Gold;
				this.Agriculture	= Agriculture;
				this.Industry		= Industry;
				this.Education		= Education;
				this.Religion		= Religion;
			}
		};
		public		GameData			Data			= new GameData();
		/// <summary>
		/// Filled once in ZodiacForm_Load; its 20 entries cover every building type the lists
		/// offer.
		/// </summary>
		public		InfoBuild[]			Info			= new InfoBuild[20];

		#region Windows Form Layout
		public		GameMode			Mode;
		/// <summary>
		/// Thirteen columns by eight rows. ox and oy are the pixel origin used by hit testing,
		/// while the drawing code repeats 15 and 28 as literals, so both must change together.
		/// </summary>
		public		int					maxX			= 13;
		public		int					maxY			= 8;
		public		int					ox				= 15;
		public		int					oy				= 28;
		#endregion

		#region Main Code Area
		/// <summary>
		/// CommandCastle and CommandWorker are 1 while that command bar is shown. CommandBuild
		/// holds the chosen Info index in build dialogs and the chosen slot 1 to 9 in save and load
		/// dialogs; ZeroCommand clears all three.
		/// </summary>
		public		int					CommandCastle;
		public		int					CommandWorker;
		public		int					CommandBuild;
		/// <summary>
		/// Building type IDs offered by the open build dialog, packed from index 1 in the order the
		/// rows are drawn; a 0 entry is no row.
		/// </summary>
		public		int[]				BuildId			= new int[10];
		public									int					WalkerSelected;
		public									int					WonderFlag;
		/// <summary>
		/// Cell whose command bar is shown; Render writes it during the paint and ZodiacForm_Paint
		/// reads it right after.
		/// </summary>
		public									int					SelectionX;
		public									int					SelectionY;
		#endregion
	#endregion

		#region Drawing Area
		/// <summary>
		/// Hexes are 74 pixels wide at a 58-pixel pitch, so neighbouring columns overlap by 16
		/// pixels; in each row the even columns are drawn first and the odd columns, which sit 32
		/// pixels lower, are drawn over them.
		/// </summary>
		public 		void 				Render(Graphics g)
		{
			for( int y=0; y<maxY; y++ )
			{
				for( int x=0; x<maxX; x += 2 )
				{
					Render( g , y , x );
				}
				for( int x=1; x<13; x += 2 )
				{
					Render( g , y , x );
				}
			}
		}
		/// <summary>
		/// Places a hex at x*58+15, y*64+28, pushing odd columns 32 pixels down; column 3 of row 1
		/// lands at 189, 124. Building sprites are 94 tall, so they are drawn 30 pixels higher to
		/// stand on the tile.
		/// </summary>
		private 		void 				Render(Graphics g, int y, int x)
		{
			Sprites[SPR_GROUND].Draw( g , GridLocation[ (y*8) + x ] , 15 + (x * 58) , 28 + (y * 64) + ((x%2 == 0) ? 0 : 32 ) );

			if( Building[GetNumber(y,x)].Type > 0)
			{
				Sprites[SPR_BUILDING].Draw( g , Building[GetNumber(y,x)].Type , 15 + (x * 58), 28 + (y * 64) + ((x%2 == 0) ? 0 : 32 ) - 30 );
				// Frame 23 is drawn over a building that is still under construction.
				if( Building[GetNumber(y,x)].Remaining > 0 )
					Sprites[SPR_BUILDING].Draw( g , 23 , 15 + (x * 58), 28 + (y * 64) + ((x%2 == 0) ? 0 : 32 ) - 30 );

				// While the castle bar is open, records the castle's cell so Paint draws the bar
				// above it.
				if( Building[GetNumber(y,x)].Type == 1 )
				{
					if( CommandCastle == 1 )
					{
						SelectionY = y;
						SelectionX = x;
					}
				}
			}
			// Frame 3 highlights the clicked cell.
			if( MouseLocation == GetNumber(y,x) )
			{
				Sprites[SPR_GROUND].Draw( g , 3 , 15 + (x * 58) , 28 + (y * 64) + ((x%2 == 0) ? 0 : 32 ) );
			}

			if( Workers[ GetNumber(y,x) ].Type > 0 )
			{
				Sprites[SPR_WORKER].Draw( g , 0 , 15 + (x * 58) , 28 + (y * 64) + ((x%2 == 0) ? 0 : 32 ) );
				// The worker bar follows the worker under MouseLocation while CommandWorker is
				// set.
				if( MouseLocation == GetNumber(y,x) )
				{
					if( CommandWorker == 1 )
					{
						SelectionY = y;
						SelectionX = x;
					}
				}
			}

			// Frame 2 marks cells the selected worker can move to.
			if( MoveLocation[ GetNumber(y,x) ] == 1 )
			{
				Sprites[SPR_GROUND].Draw( g , 2 , 15 + (x * 58) , 28 + (y * 64) + ((x%2 == 0) ? 0 : 32 ) );
			}

		}

		/// <summary>
		/// Ten slot labels (frames 22 to 31) in 14-pixel rows from y 206, a highlight (frame 39)
		/// drawn first at row CommandBuild-1 so the label shows over it, the save button only once
		/// a slot is picked, and cancel always.
		/// </summary>
		private		void		RenderCastleSave( Graphics g )
		{
			Sprites[SPR_BUILD_DIALOG].Draw( g , 0 , 240 , 180 );
			
			if( CommandBuild > 0 )
			{
				Sprites[SPR_BUILD_TEXT].Draw( g , 39 , 266 , 206 + 14 * (CommandBuild-1) );
			}
			int n= 0;

			for( int i=0;i<10;i++ )
			{
				Sprites[SPR_BUILD_TEXT].Draw( g , 22 + i , 266 , 206 + n*14 );
				n++;
			}

			if( CommandBuild != 0 )
			{
				Sprites[SPR_BUILD_BUTTON].Draw( g , 2 , 405 , 375 );
			}
			Sprites[SPR_BUILD_BUTTON].Draw( g , 1 , 475 , 375 );
		}
		/// <summary>
		/// Same layout as RenderCastleSave with button frame 3; the title's load screen draws this
		/// dialog too.
		/// </summary>
		private		void		RenderCastleLoad( Graphics g )
		{
			Sprites[SPR_BUILD_DIALOG].Draw( g , 0 , 240 , 180 );
			
			if( CommandBuild > 0 )
			{
				Sprites[SPR_BUILD_TEXT].Draw( g , 39 , 266 , 206 + 14 * (CommandBuild-1) );
			}
			int n= 0;

			for( int i=0;i<10;i++ )
			{
				Sprites[SPR_BUILD_TEXT].Draw( g , 22 + i , 266 , 206 + n*14 );
				n++;
			}

			if( CommandBuild != 0 )
			{
				Sprites[SPR_BUILD_BUTTON].Draw( g , 3 , 405 , 375 );
			}
			Sprites[SPR_BUILD_BUTTON].Draw( g , 1 , 475 , 375 );
		}

		/// <summary>
		/// Lists Info entries whose UpgradeFrom equals Type, so Type 0 gives what can go on empty
		/// ground and a building's type gives its upgrades. Rows step down 14 pixels and skip
		/// unlisted entries; this filter must match the one that fills BuildId in
		/// ZodiacForm_MouseClick or a click will pick the wrong row.
		/// </summary>
		private		void				RenderBuildScreen( Graphics g, int Type )
		{
			Sprites[SPR_BUILD_DIALOG].Draw( g , 0 , 240 , 180 );

			int n=0;
			for( int i=0;i<20;i++ )
			{
				// Type 7 skips the level test and is listed only once all four stats exceed 4900;
				// finishing it sets the victory screen in TurnEnd.
				if( Info[i].UpgradeFrom == Type && Info[i].Type == 7 )
				{
					if( Data.Agriculture > 4900 && Data.Industry > 4900 && Data.Education > 4900 && Data.Religion > 4900 )
					{
						// CommandBuild holds a type ID equal to its Info index, so it compares
						// with i; label and info frames are i-2 because types 0 and 1 have no
						// label.
						if( CommandBuild > 0 && CommandBuild == i )
						{
							Sprites[SPR_BUILD_TEXT].Draw( g , 39 , 266 , 206 + 14 * n );
							Sprites[SPR_DIALOG_INFO].Draw( g , i-2 , 405,205 );
						}
						Sprites[SPR_BUILD_TEXT].Draw( g , i-2 , 266 , 206 + n*14 );
						n++;
					}
				}
				else if( Info[i].UpgradeFrom == Type && Info[i].Level <= this.Data.Level )
				{
					if( CommandBuild > 0 && CommandBuild == i )
					{
						Sprites[SPR_BUILD_TEXT].Draw( g , 39 , 266 , 206 + 14 * n );
						Sprites[SPR_DIALOG_INFO].Draw( g , i-2 , 405,205 );
					}
					Sprites[SPR_BUILD_TEXT].Draw( g , i-2 , 266 , 206 + n*14 );
					n++;
				}
			}

			if( CommandBuild != 0 )
			{
				// The build button is drawn only when gold covers the chosen type's cost; the
				// click handler repeats the same test.
				if( Data.Gold - Info[CommandBuild].CostToBuild >= 0 )
				{
					Sprites[SPR_BUILD_BUTTON].Draw( g , 0 , 405,375 );
				}

			}
			Sprites[SPR_BUILD_BUTTON].Draw( g , 1 , 475,375 );
		}
		#endregion

		#region Mouse Control Area
		/// <summary>
		/// Acts on the castle bar above cell MouseLocation. Clicks outside the four icons leave
		/// castle mode open, and the result is always 1.
		/// </summary>
		public									int			CastleIsActive( int x , int y )
		{
			int n = this.PointInsideSmallRectangle(x ,y , MouseLocation );
			
			switch( n )
			{
				case CASTLE_CREATE :
					// Hiring costs 150 gold and puts the worker on the castle's own cell; while it
					// stays there, clicks on that cell select the worker instead of the castle.
					if( Data.Gold >= 150 )
					{
						Workers[ MouseLocation ].Set( 1 , 0 );
						Data.Gold		-= 150;
						ZeroCommand();
						this.Mode = GameMode.MainMap;
					}
					break;
				case CASTLE_SAVE :
					this.Mode = GameMode.CastleSave;
					break;
				case CASTLE_LOAD :
					this.Mode = GameMode.CastleLoad;
					break;
				// Mode is reset to the map before TurnEnd so that TurnEnd can replace it with a
				// victory or defeat screen.
				case CASTLE_END :
					ZeroCommand();
					this.Mode = GameMode.MainMap;
					this.TurnEnd();
					break;
			}
			return 1;
		}

		/// <summary>
		/// Row n maps to slot n+1, giving slots 1 to 9; pressing the save button with no slot
		/// picked returns 0 and keeps the dialog open.
		/// </summary>
		public									int			CastleSave( int x , int y )
		{
			int n = 0;
			for( int i=1;i<10;i++ )
			{
				if( this.InsideRectRegion( x , y , 266 , 206 + n*14 ,
							             394 , 220 + n*14 ) == 1 )
				{
					CommandBuild = i;
				}
				n++;
			}
			
			// Hit areas sit one pixel inside the drawn 60×20 buttons because InsideRectRegion
			// excludes edges.
			if( this.InsideRectRegion( x , y , 406 , 376 , 406+58 , 376+18 ) == 1 )
			{	
				if( CommandBuild == 0 )
					return 0;

				this.SaveFile( CommandBuild );
				ZeroCommand();
				Mode = GameMode.MainMap;
			}

			if( this.InsideRectRegion( x , y , 476 , 376 , 476+58 , 376+18 ) == 1 )
			{	
				ZeroCommand();
				Mode = GameMode.MainMap;
			}
			return 1;
		}
		/// <summary>
		/// Same hit areas as CastleSave but loads instead; a slot with no file leaves the game
		/// unchanged and still closes the dialog.
		/// </summary>
		public									int			CastleLoad( int x , int y )
		{
			int n = 0;
			for( int i=1;i<10;i++ )
			{
				if( this.InsideRectRegion( x , y , 266 , 206 + n*14 ,
							             394 , 220 + n*14 ) == 1 )
				{
					CommandBuild = i;
				}
				n++;
			}
			
			if( this.InsideRectRegion( x , y , 406 , 376 , 406+58 , 376+18 ) == 1 )
			{	
				if( CommandBuild == 0 )
					return 0;

				this.LoadFile( CommandBuild );
				ZeroCommand();
				Mode = GameMode.MainMap;
			}

			if( this.InsideRectRegion( x , y , 476 , 376 , 476+58 , 376+18 ) == 1 )
			{	
				ZeroCommand();
				Mode = GameMode.MainMap;
			}
			return 1;
		}
		/// <summary>
		/// Load handler for the load screen reached from the title; cancel returns to the title
		/// instead of the map.
		/// </summary>
		public									int			CastleLoadFromScreen( int x , int y )
		{
			int n = 0;
			for( int i=1;i<10;i++ )
			{
				if( this.InsideRectRegion( x , y , 266 , 206 + n*14 ,
							             394 , 220 + n*14 ) == 1 )
				{
					CommandBuild = i;
				}
				n++;
			}
			
			if( this.InsideRectRegion( x , y , 406 , 376 , 406+58 , 376+18 ) == 1 )
			{	
				if( CommandBuild == 0 )
					return 0;

				this.LoadFile( CommandBuild );
				ZeroCommand();
				Mode = GameMode.MainMap;
			}

			if( this.InsideRectRegion( x , y , 476 , 376 , 476+58 , 376+18 ) == 1 )
			{	
				ZeroCommand();
				Mode = GameMode.ScreenTitle;
			}
			return 1;
		}
		#endregion

		#region Grid Map Calculation
		private				void				RightClickCancel()
		{}

		/// <summary>
		/// Row-major index: row 4, column 4 gives 4*13+4 = 56, the castle cell. GetY and GetX
		/// reverse it by division and remainder.
		/// </summary>
		public				int					GetNumber( int y , int x )
		{
			return  ( y * this.maxX + x ); 
		}

		public				int					GetY( int n )
		{
			return  ( n / this.maxX ); 
		}

		public				int					GetX( int n )
		{
			return  ( n % this.maxX ); 
		}
		
		/// <summary>
		/// Maps a pixel to a cell index, or -1 when it is on no hex. Each cell's 74×64 box is
		/// tested; a point in the band 16 pixels in from each side is a hit at once, otherwise the
		/// left and right corner triangles decide. Cells are tried in row-major order and the first
		/// hit wins, which settles points in the overlap between columns.
		/// </summary>
		public				int					PointInsideHexagon( int mx , int my )
		{
			for( int y=0;y<this.maxY;y++ )
			{
				for( int x=0;x<this.maxX;x++)
				{					
					if( InsideRectRegion( mx , my , this.ox + x*58 , 
						 this.oy + y*64 + (x%2==0 ? 0 : 32) , 
						 this.ox + 74 + x*58 , this.oy + 64 + y*64 + (x%2==0 ? 0 : 32) ) == 1 )
					{
						
						if( InsideRectRegion( mx , my , this.ox + x*58 + 16 , 
							 this.oy + y*64 + (x%2==0 ? 0 : 32) , 
							 this.ox + 74 + x*58 - 16 , this.oy + 64 + y*64 + (x%2==0 ? 0 : 32) ) == 1 )
						{
							return GetNumber( y , x );
						}
						
						int px	= this.ox + x*58;
						int py	= this.oy + y*64 + (x%2==0 ? 0 : 32);

						A3DXVECTOR3 tr1	= new A3DXVECTOR3( px+16 , py + 0 , 0F);
						A3DXVECTOR3 tr2	= new A3DXVECTOR3( px+0 , py + 32 , 0F);
						A3DXVECTOR3 tr3	= new A3DXVECTOR3( px+16 , py + 64 , 0F);

						A3DXVECTOR3 tr4	= new A3DXVECTOR3( px + 58 , py + 0 , 0F);
						A3DXVECTOR3 tr5	= new A3DXVECTOR3( px + 74 , py + 32 , 0F);
						A3DXVECTOR3 tr6	= new A3DXVECTOR3( px + 58 , py + 64 , 0F);

						// The vector type's triangle test returns 1 for a hit; these two triangles
						// cover the slanted left and right edges of the hex.
						if( tr1.PointInsideTriangle2D( new Point(mx , my) , tr2 , tr3 ) == 1 )
						{
							return GetNumber( y , x );
						}

						if( tr4.PointInsideTriangle2D( new Point(mx , my) , tr5 , tr6 ) == 1 )
						{
							return GetNumber( y , x );
						}
					}
				}
			}
			return -1;
		}

		/// <summary>
		/// Returns which of five 32×32 icon slots above cell n holds the point, 1 to 5 from left to
		/// right, or -1. The row starts at the cell's left edge, 30 pixels above its top, where
		/// Paint draws the command icons.
		/// </summary>
		public				int					PointInsideSmallRectangle( int mx , int my , int n )
		{
			int x = this.GetX( n );
			int y = this.GetY( n );

			if( InsideRectRegion( mx , my , this.ox + x*58 , 
				 this.oy + y*64 + (x%2==0 ? 0 : 32) - 30 , 
				 this.ox + x*58 + 32 , this.oy + y*64 + (x%2==0 ? 0 : 32) - 30 + 32 ) == 1 )
			{
				return 1;
			}
			else if( InsideRectRegion( mx , my , this.ox + x*58 + 32 , 
				 this.oy + y*64 + (x%2==0 ? 0 : 32) - 30 , 
				 this.ox + x*58 + 64 , this.oy + y*64 + (x%2==0 ? 0 : 32) - 30 + 32 ) == 1 )
			{
				return 2;
			}
			else if( InsideRectRegion( mx , my , this.ox + x*58 + 64 , 
				 this.oy + y*64 + (x%2==0 ? 0 : 32) - 30 , 
				 this.ox + x*58 + 96 , this.oy + y*64 + (x%2==0 ? 0 : 32) - 30 + 32 ) == 1 )
			{
				return 3;
			}
			else if( InsideRectRegion( mx , my , this.ox + x*58 + 96 , 
				 this.oy + y*64 + (x%2==0 ? 0 : 32) - 30 , 
				 this.ox + x*58 + 128 , this.oy + y*64 + (x%2==0 ? 0 : 32) - 30 + 32 ) == 1 )
			{
				return 4;
			}
			else if( InsideRectRegion( mx , my , this.ox + x*58 + 128 , 
				 this.oy + y*64 + (x%2==0 ? 0 : 32) - 30 , 
				 this.ox + x*58 + 160 , this.oy + y*64 + (x%2==0 ? 0 : 32) - 30 + 32 ) == 1 )
			{
				return 5;
			}

			return -1;
		}
 

		/// <summary>
		/// Returns 1 when the stat total divided by 100 exceeds 40 times the level. At level 1 a
		/// total of 4100 gives 41 &gt; 40 and passes, while 4099 gives 40 and fails; with each stat
		/// capped at 10000 the total divides to at most 400, so the level stops rising at 10.
		/// </summary>
		public				int					CheckLevelReq( int level , int stat )
		{
			if( (level * 40) < (stat / 100) )
			{
				return 1;
			}
			return 0;
		}

		/// <summary>
		/// Marks every free cell within three steps of cell n, then clears n so the worker's own
		/// cell is never a target.
		/// </summary>
		private								int					CalculateGridMove( int n , ref int[] r )
		{
			int x = GetX(n);
			int y = GetY(n);

			this.AddGridMove( y , x , ref r , 3);

			r[ n ] = 0;
			return 1;
		}

		/// <summary>
		/// Marks the in-bounds, unoccupied neighbours of (y,x), then recurses into all six
		/// neighbours with one step fewer until left reaches 1. Steps are not checked before
		/// recursing, so reach passes over workers and beyond the edge, and InBounds guards only
		/// the writes; starting from left 3 this makes 1 + 6 + 36 = 43 calls.
		/// </summary>
		private								void				AddGridMove( int y , int x , ref int[] r , int left )
		{
			if( InBounds(y-1,x) == 1 )
				r[ GetNumber( y-1 , x ) ] = 1;

			if( InBounds(y+1,x) == 1 )
				r[ GetNumber( y+1 , x ) ] = 1;

			if( InBounds(y,x-1) == 1 )
				r[ GetNumber( y , x-1 ) ] = 1;

			if( InBounds(y,x+1) == 1 )
				r[ GetNumber( y , x+1 ) ] = 1;

			// Odd columns sit 32 pixels lower, so their diagonal neighbours are in rows y and y+1;
			// for even columns they are in rows y-1 and y.
			if( x % 2 == 1 )
			{
				if( InBounds(y+1,x-1) == 1 )
					r[ GetNumber( y+1 , x-1 ) ] = 1;

				if( InBounds(y+1,x+1) == 1 )
					r[ GetNumber( y+1 , x+1 ) ] = 1;
			}
			else
			{
				if( InBounds(y-1,x-1) == 1 )
					r[ GetNumber( y-1 , x-1 ) ] = 1;

				if( InBounds(y-1,x+1) == 1 )
					r[ GetNumber( y-1 , x+1 ) ] = 1;
			}

			if( left > 1 )
			{
				this.AddGridMove( y-1 , x , ref r , (left-1) );
				this.AddGridMove( y+1 , x , ref r , (left-1) );
				this.AddGridMove( y,  x+1 , ref r , (left-1) );
				this.AddGridMove( y,  x-1 , ref r , (left-1) );
				if( x % 2 == 1 )
				{
					this.AddGridMove( y+1 , x+1 , ref r , (left-1) );
					this.AddGridMove( y+1 , x-1 , ref r , (left-1) );
				}
				else
				{
					this.AddGridMove( y-1 , x+1 , ref r , (left-1) );
					this.AddGridMove( y-1 , x-1 , ref r , (left-1) );
				}
			}
		}

		/// <summary>
		/// Returns 1 only for a cell on the board with no worker; callers rely on it both to keep
		/// indexes in range and to keep occupied cells out of the move set.
		/// </summary>
		private								int					InBounds( int y , int x )
		{
			if( ( y > -1 ) && ( y < maxY ) && ( x > -1 ) && ( x < maxX ) )
			{
				if( Workers[ GetNumber(y,x) ].Type > 0 )
				{
					return 0;
				}
				return 1;
			}
			return 0;
		}
		#endregion


		//Form Methods
		#region Main Method Area
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// SisterCities
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF( 6F , 13F );
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size( 836 , 519 );
			this.Name = "SisterCities";
			this.Text = "City of Void";
			this.Load += new System.EventHandler( this.ZodiacForm_Load );
			this.Paint += new System.Windows.Forms.PaintEventHandler( this.ZodiacForm_Paint );
			this.MouseClick += new System.Windows.Forms.MouseEventHandler( this.ZodiacForm_MouseClick );
			this.ResumeLayout( false );
		}

		/// <summary>
		/// Turns on double-buffered user painting, hooks the timer, loads each sprite sheet with
		/// its frame size, and starts a fresh game before switching to the title screen.
		/// </summary>
		public								SisterCities()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			this.SetStyle( ControlStyles.AllPaintingInWmPaint , true );
			this.SetStyle( ControlStyles.DoubleBuffer , true );
			this.SetStyle( ControlStyles.Opaque , true );
			this.SetStyle( ControlStyles.ResizeRedraw , true );
			this.SetStyle( ControlStyles.UserPaint , true );

			// Replaces the size set in InitializeComponent with 800×600, the size of the
			// full-screen title and end images.
			ClientSize						= new System.Drawing.Size( 800 , 600 );
			BackColor		= Color.Black;

			GTimer.Time.Tick += new EventHandler( Time_Tick );
			
			Sprites[0]						= new Sprite();
			Sprites[0].Load( "image/cMainView.png" , 320 , 240 );

			Sprites[1]						= new Sprite();
			Sprites[1].Load( "image/cMainCmd.png" , 120 , 40 );

			Sprites[2]						= new Sprite();
			Sprites[2].Load( "image/cDlgOption.png" , 106 , 30 );

			Sprites[3]						= new Sprite();
			Sprites[3].Load( "image/cDlgSelection.png" , 26 , 26 );

			Sprites[4]						= new Sprite();
			Sprites[4].Load( "image/cDlgText.png" , 40 , 16 );

			Sprites[5]						= new Sprite();
			Sprites[5].Load( "image/cMainNumber.png" , 6 , 9 );

			Sprites[6]						= new Sprite();
			Sprites[6].Load( "image/cMainLetter.png" , 20 , 20 );

			Sprites[SPR_GROUND]				= new Sprite();
			Sprites[SPR_GROUND].Load( "image/hGround.png" , 74 , 64 );

			Sprites[SPR_BUILDING]			= new Sprite();
			Sprites[SPR_BUILDING].Load( "image/hCastle.png" , 74 , 94 );

			Sprites[SPR_CASTLE_CMD]			= new Sprite();
			Sprites[SPR_CASTLE_CMD].Load( "image/hCommandCastle.png" , 32 , 32 );

			Sprites[SPR_WORKER]				= new Sprite();
			Sprites[SPR_WORKER].Load( "image/hWorker.png" , 74 , 64 );

			Sprites[SPR_WORKER_CMD]			= new Sprite();
			Sprites[SPR_WORKER_CMD].Load( "image/hCommandWorker.png" , 32 , 32 );

			Sprites[SPR_BUILD_DIALOG]		= new Sprite();
			Sprites[SPR_BUILD_DIALOG].Load( "image/hBuildDlg.png" , 320 , 240 );

			Sprites[SPR_BUILD_TEXT]			= new Sprite();
			Sprites[SPR_BUILD_TEXT].Load( "image/hBuildText.png" , 128 , 14 );

			Sprites[SPR_BUILD_BUTTON]		= new Sprite();
			Sprites[SPR_BUILD_BUTTON].Load( "image/cDlgButton.png" , 60 , 20 );

			Sprites[15]						= new Sprite();
			Sprites[15].Load( "image/hDataGrid.png" , 400 , 20 );

			Sprites[SPR_TITLE]				= new Sprite();
			Sprites[SPR_TITLE].Load( "image/hTitle.png" , 800 , 600 );

			Sprites[SPR_VICTORY]			= new Sprite();
			Sprites[SPR_VICTORY].Load( "image/hVictory.png" , 800 , 600 );

			Sprites[SPR_DEFEAT]				= new Sprite();
			Sprites[SPR_DEFEAT].Load( "image/hDefeat.png" , 800 , 600 );

			Sprites[SPR_DIALOG_INFO]		= new Sprite();
			Sprites[SPR_DIALOG_INFO].Load( "image/hDlgInfo.png" , 130 , 160 );

			// GameStart sets MainMap, so the title mode has to be set after it.
			GameStart();
			Mode	= GameMode.ScreenTitle ;
		}

		/// <summary>
		/// Clears all 104 cells, puts a finished castle at row 4, column 4 (cell 56, which the map
		/// click handler treats as the castle), and resets to month 1 of year 1000 with 3000 gold
		/// and 500 in each stat. Info is left alone; ZodiacForm_Load fills it once.
		/// </summary>
		private								void				GameStart()
		{
			for( int y=0;y<8;y++ )
			{
				for( int x=0;x<13;x++ )
				{
					Workers	[ GetNumber(y,x) ].Set( 0 , 0 );
					GridLocation[ GetNumber(y,x) ] = 0;
					MoveLocation[ GetNumber(y,x) ] = 0;
					MakeLocation[ GetNumber(y,x) ] = 0;
					Building[ GetNumber(y,x) ].Set( 0 , 0 );
					Building[ GetNumber(y,x) ].Built = 0;
					Building[ GetNumber(y,x) ].Remaining = 0;
				}
			}
			Building[ GetNumber(4,4) ].Set( 1 , 0 );
			Building[ GetNumber(4,4) ].Built = 1;
			Data.Level				= 1;
			Data.Month				= 1;
			Data.Year				= 1000;
			Data.Gold				= 3000;
			Data.Agriculture		= 500;
			Data.Industry			= 500;
			Data.Education			= 500;
			Data.Religion			= 500;
			Mode					= GameMode.MainMap ;
		}
		#endregion



		#region Graphics Drawing Area
		/// <summary>
		/// Title, victory, defeat and load screens draw one image or dialog and stop. Otherwise the
		/// layers go header, map, command bar, open dialog, then HUD numbers, each covering the one
		/// before.
		/// </summary>
		private								void				ZodiacForm_Paint(object sender, PaintEventArgs e)
		{
			Graphics g		= e.Graphics;

			if( Mode == GameMode.ScreenTitle )
			{
				Sprites[SPR_TITLE].Draw( g , 0 , 0 , 0 );
				return;
			}
			if( Mode == GameMode.ScreenVictory )
			{
				Sprites[SPR_VICTORY].Draw( g , 0 , 0 , 0 );
				return;
			}
			if( Mode == GameMode.ScreenDefeat )
			{
				Sprites[SPR_DEFEAT].Draw( g , 0 , 0 , 0 );
				return;
			}
			if( Mode == GameMode.ScreenLoad )
			{
				this.RenderCastleLoad( g );
				return;
			}

			// The 800-pixel header is drawn as two 400-pixel frames.
			Sprites[15].Draw( g , 0 , 0 , 0 );
			Sprites[15].Draw( g , 1 , 400 , 0 );
			// Render must run before the command bars because it sets SelectionX and SelectionY
			// for this frame.
			this.Render( g );
			int frame1,frame2,frame3,frame4;
			if( CommandCastle == 1 )
			{
				frame1	= 0;
				frame2	= 7;
				frame3	= 8;
				frame4	= 9;
				// Frame 5 shows the hire icon as available; frame 0 shows it unavailable when gold
				// is under 150.
				if( Data.Gold >= 150 )
				{
					frame1 = 5;
				}
				Sprites[SPR_CASTLE_CMD].Draw( g , frame1 , 15 + SelectionX * 58, 28 + SelectionY * 64 + ((SelectionX%2 == 0) ? 0 : 32 ) - 30 );
				Sprites[SPR_CASTLE_CMD].Draw( g , frame2 , 15 + SelectionX * 58 + 32, 28 + SelectionY * 64 + ((SelectionX%2 == 0) ? 0 : 32 ) - 30 );
				Sprites[SPR_CASTLE_CMD].Draw( g , frame3 , 15 + SelectionX * 58 + 64, 28 + SelectionY * 64 + ((SelectionX%2 == 0) ? 0 : 32 ) - 30 );
				Sprites[SPR_CASTLE_CMD].Draw( g , frame4 , 15 + SelectionX * 58 + 96, 28 + SelectionY * 64 + ((SelectionX%2 == 0) ? 0 : 32 ) - 30 );
			}
			else if( CommandWorker == 1 )
			{
				frame1	= 0;
				frame2	= 1;
				frame3	= 9;
				
				int n = GetNumber( SelectionY , SelectionX );
				// The move and build icons use active frames 5 and 6 only when the worker has not
				// moved, and when the cell is empty and nothing was built this turn.
				if( Workers[ n ].AlreadyMoved == 0 )
				{
					frame1 = 5;
				}
				if( Building[ n ].Type == 0 && Workers[ MouseLocation ].AlreadyBuilt == 0 )
				{
					frame2 = 6;
				}
				Sprites[SPR_WORKER_CMD].Draw( g , frame1 , 15 + SelectionX * 58, 28 + SelectionY * 64 + ((SelectionX%2 == 0) ? 0 : 32 ) - 30 );
				Sprites[SPR_WORKER_CMD].Draw( g , frame2 , 15 + SelectionX * 58 + 32, 28 + SelectionY * 64 + ((SelectionX%2 == 0) ? 0 : 32 ) - 30 );
				Sprites[SPR_WORKER_CMD].Draw( g , frame3 , 15 + SelectionX * 58 + 64, 28 + SelectionY * 64 + ((SelectionX%2 == 0) ? 0 : 32 ) - 30 );
			}

			if( Mode == GameMode.CastleSave )
			{
				this.RenderCastleSave( g );
			}
			else if( Mode == GameMode.CastleLoad )
			{
				this.RenderCastleLoad( g );
			}
			else if( Mode == GameMode.WorkerBuild )
			{
				this.RenderBuildScreen( g , 0 );
			}
			else if( Mode == GameMode.WorkerUpgrade )
			{
				this.RenderBuildScreen( g , Building[ MouseLocation ].Type );
			}

			// Counts workers for the HUD; stats are shown divided by 100, so the starting 500
			// shows as 5.
			int count = 0;
			for( int i=0;i<8;i++ )
			{
				for( int j=0;j<13;j++ )
				{
					if( this.Workers[ GetNumber(i,j) ].Type > 0 )
						count++;
				}
			}
			Sprites[5].DrawNumber( g , count , 90 , 6 );
			Sprites[5].DrawNumber( g , Data.Gold , 190 , 6 );
			Sprites[5].DrawNumber( g , Data.Agriculture / 100 , 290 , 6 );
			Sprites[5].DrawNumber( g , Data.Industry / 100 , 390 , 6 );
			Sprites[5].DrawNumber( g , Data.Education / 100 , 490 , 6 );
			Sprites[5].DrawNumber( g , Data.Religion / 100 , 590 , 6 );
			Sprites[5].DrawNumber( g , Data.Month , 690 , 6 );
			Sprites[5].DrawNumber( g , Data.Year , 790 , 6 );

		}

		/// <summary>
		/// Arguments are type, minimum city level, type upgraded from, turns to build, gold cost,
		/// then per-turn gold, agriculture, industry, education and religion. Entries 0 and 1 need
		/// level 99, which the city never reaches, so no list shows them. C# has no octal literals,
		/// so 050 is fifty.
		/// </summary>
		private								void				ZodiacForm_Load(object sender, EventArgs e)
		{
			Info[0].Set( 0 , 99 , 0 , 0 , 0 , 0 , 0 , 0 , 0 , 0 );
			Info[1].Set( 1 , 99 , 0 , 0 , 0 , 0 , 0 , 0 , 0 , 0 );
			// Example: type 2 needs level 1, takes 2 turns and 200 gold, then gives +50
			// agriculture and -50 industry each turn.
			Info[2].Set( 2 , 1 , 0 , 2 , 200 , 0 , 050 , -050 , 0 , 0 );
			Info[3].Set( 3 , 1 , 0 , 2 , 200 , 30 , -025 , 050 , 0 , 0 );
			Info[4].Set( 4 , 1 , 0 , 2 , 300 , 0 , -040 , -075 , 045 , -010 );
			Info[5].Set( 5 , 1 , 0 , 2 , 300 , 0 , -040 , -075 , -010 , 045 );
			Info[6].Set( 6 , 1 , 0 , 3 , 500 , -100 , 010 , 010 , 010 , 010 );
			Info[7].Set( 7 , 1 , 0 , 3 , 1000 , 0 , 0 , 0 , 0 , 0 );
			// Type 8 upgrades type 2 at level 3, 9 upgrades 8 at level 5, and 10 upgrades 9 at
			// level 7; types 3, 4 and 5 grow the same way through 11 to 19.
			Info[8].Set( 8 , 3 , 2 , 2 , 400 , 0 , 150 , -100 , 0 , 0 );
			Info[9].Set( 9 , 5 , 8 , 2 , 800 , 0 , 300 , -150 , 0 , 0 );
			Info[10].Set( 10 , 7 , 9 , 2 , 1600 , 0 , 600 , -300 , 0 , 0 );
			Info[11].Set( 11 , 3 , 3 , 2 , 400 , 50 , -050 , 100 , 0 , 0 );
			Info[12].Set( 12 , 5 , 11 , 2 , 800 , 120 , -100 , 200 , -025 , -025 );
			Info[13].Set( 13 , 7 , 12 , 2 , 1600 , 300 , -150 , 400 , -050 , -050 );
			Info[14].Set( 14 , 3 , 4 , 2 , 900 , 0 , -100 , -200 , 200 , -050 );
			Info[15].Set( 15 , 5 , 14 , 2 , 2700 , 0 , -200 , -400 , 400 , -100 );
			Info[16].Set( 16 , 7 , 15 , 2 , 5400 , 0 , -300 , -600 , 600 , -150 );
			Info[17].Set( 17 , 3 , 5 , 2 , 900 , 0 , -100 , -200 , -050 , 200 );
			Info[18].Set( 18 , 5 , 17 , 2 , 2700 , 0 , -200 , -400 , -100 , 400 );
			Info[19].Set( 19 , 7 , 18 , 2 , 5400 , 0 , -300 , -600 , -150 , 600 );
		}
		#endregion



		#region Mouse Event Area
		private								void				ZeroCommand()
		{
			this.CommandWorker	=	0;
			this.CommandCastle	=	0;
			this.CommandBuild	=	0;
		}

		/// <summary>
		/// Full-screen modes have their own handlers; elsewhere a right click cancels any command
		/// and clears move marks. Positions come from the cursor converted to client coordinates
		/// rather than from the event arguments.
		/// </summary>
		private								void				ZodiacForm_MouseClick(object sender, MouseEventArgs e)
		{
			if( Mode == GameMode.ScreenTitle )
			{
				this.TitleMouseClick( sender , e );
				return;
			}
			if( Mode == GameMode.ScreenVictory )
			{
				this.EndGameMouseClick( sender , e );
				return;
			}
			if( Mode == GameMode.ScreenDefeat )
			{
				this.EndGameMouseClick( sender , e );
				return;
			}
			if( Mode == GameMode.ScreenLoad )
			{
				this.LoadScreenMouseClick( sender , e );
				return;
			}
			if( e.Button == MouseButtons.Right )
			{
				ZeroCommand();
				Mode = GameMode.MainMap;
				this.ClearMove();
                RightClickCancel();
				return;
			}

			System.Drawing.Point	p	= this.PointToClient( Cursor.Position );

			if( GameMode.MainMap == this.Mode )
			{
				// The worker test runs before the castle test, so a worker standing on cell 56
				// hides the castle's commands.
				int		n	= this.PointInsideHexagon( p.X , p.Y );	
				if( n != -1 )
					MouseLocation = n;


				if( Workers[ MouseLocation ].Type > 0 )
				{
					this.CommandWorker		= 1;
					this.Mode				= GameMode.WorkerIsActive;
					return;
				}
				else if( MouseLocation == 56 )
				{
					this.CommandCastle		= 1;
					this.Mode				= GameMode.CastleIsActive;
					return;
				}
				else
				{
					this.ZeroCommand();
				}

			}
			else if( this.Mode == GameMode.CastleIsActive )
			{
				this.CastleIsActive( p.X , p.Y );
				return;
			}
			else if( this.Mode == GameMode.CastleSave )
			{
				this.CastleSave( p.X , p.Y );
				return;
			}
			else if( this.Mode == GameMode.CastleLoad )
			{
				this.CastleLoad( p.X , p.Y );
				return;
			}
			else if( Mode == GameMode.WorkerIsActive )
			{
				// Worker bar: slot 1 moves (once per turn), slot 2 opens the build or upgrade
				// list, slot 3 closes the bar; clicks elsewhere leave it open.
				int n = this.PointInsideSmallRectangle( p.X , p.Y , MouseLocation );
				if( n == 1 )
				{
					if( Workers[ MouseLocation ].AlreadyMoved == 1 )
						return;

					this.ZeroCommand();
					Mode	= GameMode.WorkerMove;
					this.CalculateGridMove( MouseLocation , ref MoveLocation );

				}
				else if( n == 2 )
				{
					this.ZeroCommand();

					for( int i = 0; i < BuildId.Length; i++ )
						this.BuildId[i] = 0;

					// A cell that already has a building gets its upgrade list instead of the
					// empty-ground list.
					if( Building[ this.MouseLocation ].Type != 0 )
					{
						this.Mode		=	GameMode.WorkerUpgrade;

						// Listed in Info order, as RenderBuildScreen draws them.
						int u			= 1;
						for( int i=0; i<20; i++ )
						{
							if( Info[i].UpgradeFrom == Building[ this.MouseLocation ].Type && Info[i].Level <= Data.Level )
							{
								this.BuildId[u] = this.Info[i].Type;
								u++;
							}
						}
						return;
					}

					this.Mode		=	GameMode.WorkerBuild;

					// Repeats RenderBuildScreen's filter for Type 0, so BuildId entry c is the one
					// drawn on row c-1.
					int c			= 1;
					for( int i=0; i<20; i++ )
					{
						if( this.Info[i].UpgradeFrom == 0 )
						{
							if( Info[i].Level <= Data.Level )
							{
								if( this.Info[i].Type != 7 )
								{
									this.BuildId[c] = this.Info[i].Type;
									c++;
								}
								else
								{
									if( Data.Agriculture > 4900 && Data.Industry > 4900 && Data.Education > 4900 && Data.Religion > 4900 )
									{
										this.BuildId[c] = this.Info[i].Type;
										c++;
									}
								}
							}
						}
					}
				}
				else if( n == 3 )
				{
					this.ZeroCommand();
					Mode		=	GameMode.MainMap;
				}
				return;
			}
			else if( this.Mode == GameMode.WorkerMove )
			{
				// A move needs a marked, empty destination; any other click is ignored and move
				// mode stays open.
				int						n	= this.PointInsideHexagon( p.X , p.Y );	
				
				if( n != -1 )
				{
					if( MoveLocation[ n ] == 0 )
						return;

					if( Workers[ n ].Type > 0 )
						return;

					// Leaving a cell abandons a building still under construction there, returning
					// its Type and Remaining to 0.
					Workers[ this.MouseLocation ].Type = 0;
					if( Building[ this.MouseLocation ].Remaining > 0 )
					{
						Building[ this.MouseLocation ].Type		= 0;
						Building[ this.MouseLocation ].Remaining	= 0;
					}
					MouseLocation = n;

					// Moving onto the castle cell places no worker, so the worker leaves the map.
					if( Building[ this.MouseLocation ].Type != 1 )
					{
						Workers[ this.MouseLocation ].Type = 1;
						Workers[ MouseLocation ].AlreadyMoved = 1;
					}

					this.ZeroCommand();
					this.Mode = GameMode.MainMap;
					this.ClearMove();
				}
				return;
			}
			else if( this.Mode == GameMode.WorkerBuild  )
			{
				int n = 0;
				// n counts only non-zero BuildId entries, matching the rows RenderBuildScreen
				// draws.
				for( int i=1;i<BuildId.Length;i++ )
				{
					if( this.BuildId[i] > 0 )
					{
						if( this.InsideRectRegion( p.X , p.Y , 266 , 206 + n*14 ,
											394 , 220 + n*14 ) == 1 )
						{
							CommandBuild = BuildId[ i ];
						}
						n++;
					}
				}
				
				if( this.InsideRectRegion( p.X , p.Y , 406 , 376 , 406+58 , 376+18 ) == 1 )
				{	
					if( CommandBuild == 0 )
						return ;

					if( Data.Gold - Info[CommandBuild].CostToBuild < 0 )
					{	
						return;
					}

					if( CommandBuild != 0 )
					{
						// Building over an existing building replaces it and clears Built, so the
						// old yields stop until the new one finishes.
						Building[ this.MouseLocation ].Set( CommandBuild , 0 );
						Building[ this.MouseLocation ].Built = 0;
						Building[ this.MouseLocation ].Remaining = Info[CommandBuild].TimeToBuild;
						
						Data.Gold		-= Info[CommandBuild].CostToBuild;
						Workers[ MouseLocation ].AlreadyMoved = 1 ;
						Workers[ MouseLocation ].AlreadyBuilt = 1 ;
					}
					ZeroCommand();
					Mode = GameMode.MainMap;
				}

				if( this.InsideRectRegion( p.X , p.Y , 476 , 376 , 476+58 , 376+18 ) == 1 )
				{	
					ZeroCommand();
					Mode = GameMode.MainMap;
				}

			}
			else if( this.Mode == GameMode.WorkerUpgrade )
			{
				int n = 0;
				for( int i=1;i<BuildId.Length;i++ )
				{
					if( this.BuildId[i] > 0 )
					{
						if( this.InsideRectRegion( p.X , p.Y , 266 , 206 + n*14 ,
											394 , 220 + n*14 ) == 1 )
						{
							CommandBuild = BuildId[ i ];
						}
						n++;
					}
				}
				
				if( this.InsideRectRegion( p.X , p.Y , 406 , 376 , 406+58 , 376+18 ) == 1 )
				{	
					if( CommandBuild == 0 )
						return ;

					if( Data.Gold - Info[CommandBuild].CostToBuild < 0 )
					{	
						return;
					}

					if( CommandBuild != 0 )
					{
						// The upgrade replaces the current building outright; its yields stop
						// until the upgrade's Remaining reaches 0.
						Building[ this.MouseLocation ].Set( CommandBuild , 0 );
						Building[ this.MouseLocation ].Built = 0;
						Building[ this.MouseLocation ].Remaining = Info[CommandBuild].TimeToBuild;

						Data.Gold		-= Info[CommandBuild].CostToBuild;
						Workers[ MouseLocation ].AlreadyMoved = 1 ;
						Workers[ MouseLocation ].AlreadyBuilt = 1 ;
					}
					ZeroCommand();
					Mode = GameMode.MainMap;
				}

				if( this.InsideRectRegion( p.X , p.Y , 476 , 376 , 476+58 , 376+18 ) == 1 )
				{	
					ZeroCommand();
					Mode = GameMode.MainMap;
				}
			}
		}
		#endregion

		#region Turn Control Area
		/// <summary>
		/// Advances one month: resets each worker's per-turn flags, charges 50 gold per worker,
		/// counts down building timers, pays building yields, subtracts level upkeep, clamps, then
		/// raises the city level when CheckLevelReq allows, then checks for defeat.
		/// </summary>
		public						void				TurnEnd()
		{
			// The calendar moves first, so CheckGameEnd sees the new date; from month 1 of 1000,
			// the 120th turn reaches month 1 of 1010 and ends in defeat.
			this.Data.Time();

			for( int y=0; y<8; y++ )
			{
				for( int x=0; x<13; x++ )
				{
					Workers[ GetNumber(y,x) ].AlreadyMoved = 0;
					Workers[ GetNumber(y,x) ].AlreadyBuilt = 0;

					if( Workers[ GetNumber(y,x) ].Type > 0 )
					{
						this.Data.Add( -50 , 0 , 0 , 0 , 0  );
					}

					// A building with TimeToBuild 2 goes 2 to 1 on the first turn and 1 to 0 on
					// the second, becoming Built; since the yield step follows, it pays on that
					// same turn.
					if( Building[GetNumber(y,x)].Remaining > 0 )
					{
						Building[GetNumber(y,x)].Remaining--;
						if( Building[GetNumber(y,x)].Remaining == 0 )
						{
							Building[GetNumber(y,x)].Built = 1;

							if( Building[GetNumber(y,x)].Type == 7 )
							{
								// Victory is set inside the loop, but CheckGameEnd runs afterwards
								// and can still replace it with defeat.
								this.Mode = GameMode.ScreenVictory;
							}
						}
					}


					if( Building[GetNumber(y,x)].Built == 1 )
					{
						Data.Gold			+= Info[ Building[GetNumber(y,x)].Type ].Gold;
						Data.Agriculture	+= Info[ Building[GetNumber(y,x)].Type ].Agriculture;
						Data.Industry		+= Info[ Building[GetNumber(y,x)].Type ].Industry;
						Data.Education		+= Info[ Building[GetNumber(y,x)].Type ].Education;
						Data.Religion		+= Info[ Building[GetNumber(y,x)].Type ].Religion;
					}
				}
			}
			// Upkeep grows with the square of the level, taken from gold and from each stat: 10 at
			// level 1, 90 at level 3, 1000 at level 10.
			Data.Gold		-= Data.Level * Data.Level * 10;
			Data.Agriculture	-= Data.Level * Data.Level * 10;
			Data.Industry		-= Data.Level * Data.Level * 10;
			Data.Education		-= Data.Level * Data.Level * 10;
			Data.Religion		-= Data.Level * Data.Level * 10;

			// Clamping comes before the level and defeat checks, so the level test uses in-range
			// stats and negative gold reaches CheckGameEnd as 0.
			Data.CheckBounds();

			// The city grows a level once its four stats together pass CheckLevelReq.
			if( CheckLevelReq( Data.Level , Data.Agriculture + Data.Industry + Data.Education + Data.Religion ) == 1 )
				Data.Level++;

			this.CheckGameEnd();
		}

		/// <summary>
		/// Defeat comes from zero gold, any stat under 100, or year 1010; the first matching rule
		/// returns.
		/// </summary>
		private						void				CheckGameEnd()
		{
			if( Data.Gold == 0 )
			{
				this.Mode = GameMode.ScreenDefeat;
				return;
			}

			if( Data.Agriculture < 100 )
			{
				this.Mode = GameMode.ScreenDefeat;
				return;
			}

			if( Data.Industry < 100 )
			{
				this.Mode = GameMode.ScreenDefeat;
				return;
			}

			if( Data.Education < 100 )
			{
				this.Mode = GameMode.ScreenDefeat;
				return;
			}

			if( Data.Religion < 100 )
			{
				this.Mode = GameMode.ScreenDefeat;
				return;
			}

			if( Data.Year >= 1010 )
			{
				this.Mode = GameMode.ScreenDefeat;
				return;
			}
		}
		#endregion

		#region Graphics
		/// <summary>
		/// Comparisons are strict, so points on the rectangle's edges count as outside.
		/// </summary>
		private								int					InsideRectRegion( int x , int y , int left , int top , int right , int bottom )
		{
			if( x > left && x < right && y > top && y < bottom )
			{
				return 1;
			}
			return 0;
		}
		/// <summary>
		/// Each timer tick invalidates the form, which is what drives every repaint.
		/// </summary>
		private void Time_Tick(object sender, EventArgs e)
		{
			this.GTimer.Update();
			Invalidate();				
		}
		#endregion

		#region Methods
		private								void				ClearMove()
		{
			for( int j=0; j<8;j++)
			{
				for( int i=0; i<13; i++ )
				{
					this.MoveLocation[ GetNumber(j,i) ] = 0;
				}
			}
		}
		 
		/// <summary>
		/// Three 54×14 buttons 28 pixels apart from y 265: new game, open the load screen, exit.
		/// </summary>
		private								void				TitleMouseClick(object sender, MouseEventArgs e)
		{
			System.Drawing.Point	p	= this.PointToClient( Cursor.Position );

			if( this.InsideRectRegion( p.X , p.Y , 373 , 265 , 373+54 , 265+14 ) == 1)
			{
				GameStart();
			}
			else if( this.InsideRectRegion( p.X , p.Y , 373 , 293 , 373+54 , 293+14 ) == 1)
			{
				Mode = GameMode.ScreenLoad;
			}
			else if( this.InsideRectRegion( p.X , p.Y , 373 , 321 , 373+54 , 321+14 ) == 1)
			{
				Application.Exit();
			}
		}
	
		/// <summary>
		/// Any click on the 800×600 screen returns to the title; the finished game stays in memory
		/// until New Game runs GameStart.
		/// </summary>
		private								void				EndGameMouseClick(object sender, MouseEventArgs e)
		{
			System.Drawing.Point	p	= this.PointToClient( Cursor.Position );

			if( this.InsideRectRegion( p.X , p.Y , 0 , 0 , 800 , 600 ) == 1)
			{
				Mode = GameMode.ScreenTitle;
			}
		}

		private								void				LoadScreenMouseClick(object sender, MouseEventArgs e)
		{
			System.Drawing.Point	p	= this.PointToClient( Cursor.Position );
			this.CastleLoadFromScreen( p.X , p.Y );
		}
		
		public				void				SaveFile( int slot )
		{
			// A slot is stored as save<slot>.txt in the current working directory and overwritten
			// without asking.
			string			s		= "save" + slot.ToString() + ".txt";

			// Writes the header line, then 104 map lines; WriteLine adds one more line break,
			// leaving an empty last line that the loaders skip.
			using( StreamWriter sw = File.CreateText( s ) )
			{
					sw.WriteLine( SaveBasicData().ToString() );
					sw.WriteLine( SaveMapData().ToString() );
			}
		}

		/// <summary>
		/// Same format as SaveFile, always to save.txt; LoadFile() with no argument reads it back.
		/// </summary>
		public				void				Save()
		{
			using( StreamWriter sw = File.CreateText( "save.txt" ) )
			{
					sw.WriteLine( SaveBasicData().ToString() );
					sw.WriteLine( SaveMapData().ToString() );
			}
		}

		/// <summary>
		/// The first line goes to LoadBasicData; each later line longer than two characters goes to
		/// LoadMapData as the next cell in index order.
		/// </summary>
		public				void				LoadFile( int slot )
		{
			int			i		= 0;

			string s			= "save" + slot.ToString() + ".txt";
			if( !File.Exists( s ) )
				return;

			using( StreamReader sr = File.OpenText( s ) )
			{
				string		mystr;
				if( (mystr = sr.ReadLine()) != null )
				{
					LoadBasicData( mystr );
				}
				while( (mystr = sr.ReadLine()) != null )
				{
					if( mystr.Length > 2 )
					{
						LoadMapData( mystr , i );
						i++;
					}
				}
			}
		}

		/// <summary>
		/// Unlike LoadFile(slot), no existence check is made, so File.OpenText throws
		/// FileNotFoundException when save.txt is missing.
		/// </summary>
		public				void				LoadFile()
		{
			int			i		= 0;

			using( StreamReader sr = File.OpenText( "save.txt" ) )
			{
				string		mystr;
				if( (mystr = sr.ReadLine()) != null )
				{
					LoadBasicData( mystr );
				}
				while( (mystr = sr.ReadLine()) != null )
				{
					if( mystr.Length > 2 )
					{
						LoadMapData( mystr , i );
						i++;
					}
				}
			}
		}

		/// <summary>
		/// Expects eight comma-separated fields in SaveBasicData's order: month, year, gold, level,
		/// agriculture, industry, education, religion. More than seven commas run past sa and
		/// throw, fewer leave null fields, and a null or non-numeric field makes int.Parse throw.
		/// </summary>
		public				void					LoadBasicData( string s )
		{
			string[]		sa		= new string[8];
			string			s2		= s;
			int				i		= 0;

			while( s2.IndexOf(",") != -1 )
			{
				sa[i]				= s2.Substring(0,(s2.IndexOf(",")));
				s2					= s2.Substring((s2.IndexOf(",")+1)) ;
				i++;
			}
			sa[7]					= s2;

			Data.Month				= int.Parse( sa[0] );
			Data.Year				= int.Parse( sa[1] );
			Data.Gold				= int.Parse( sa[2] );
			Data.Level				= int.Parse( sa[3] );
			Data.Agriculture		= int.Parse( sa[4] );
			Data.Industry			= int.Parse( sa[5] );
			Data.Education			= int.Parse( sa[6] );
			Data.Religion			= int.Parse( sa[7] );
		}

		/// <summary>
		/// Fields 0 to 2 are the building's Type, Built and Remaining; fields 3 and 4 are the zeros
		/// SaveMapData writes and are skipped; 5 to 7 are the worker's Type, AlreadyMoved and
		/// AlreadyBuilt. Lines after the 104th are dropped. Example: "2,1,0,0,0,1,0,0" gives a
		/// finished type-2 building with an unmoved worker on it.
		/// </summary>
		public				void				LoadMapData ( string s , int i )
		{
			if( i >= 104 ) return;

			string[]		sa		= new string[8];
			string			s2		= s;
			int				i2		= 0;

			while( s2.IndexOf(",") != -1 )
			{
				sa[i2]				= s2.Substring(0,(s2.IndexOf(",")));
				s2					= s2.Substring((s2.IndexOf(",")+1)) ;
				i2++;
			}
			sa[i2]					= s2;

			Building[i].Type		= int.Parse( sa[0] );
			Building[i].Built		= int.Parse( sa[1] );
			Building[i].Remaining	= int.Parse( sa[2] );
			Workers[i].Type			= int.Parse( sa[5] );
			Workers[i].AlreadyMoved	= int.Parse( sa[6] );
			Workers[i].AlreadyBuilt	= int.Parse( sa[7] );
		}

		/// <summary>
		/// Field order must match what LoadBasicData parses.
		/// </summary>
		public				StringBuilder	SaveBasicData()
		{
			StringBuilder	sb		= new StringBuilder();
			
			sb.Append( Data.Month );		sb.Append( "," );
			sb.Append( Data.Year );		sb.Append( "," );
			sb.Append( Data.Gold );		sb.Append( "," );
			sb.Append( Data.Level );		sb.Append( "," );
			sb.Append( Data.Agriculture );	sb.Append( "," );
			sb.Append( Data.Industry );		sb.Append( "," );
			sb.Append( Data.Education );	sb.Append( "," );
			sb.Append( Data.Religion );		
			return sb;
		}

		/// <summary>
		/// One line per cell 0 to 103 in index order, eight fields each ending in CRLF; LoadMapData
		/// reads them back in the same order.
		/// </summary>
		public				StringBuilder		SaveMapData()
		{
			StringBuilder	sb		= new StringBuilder();

			for( int i=0;i<104;i++ )
			{
				sb.Append( Building[i].Type );			sb.Append( "," );
				sb.Append( Building[i].Built );			sb.Append( "," );
				sb.Append( Building[i].Remaining );		sb.Append( "," );
				sb.Append( 0  );						sb.Append( "," );
				sb.Append( 0  );			sb.Append( "," );
				sb.Append( Workers[i].Type );		  sb.Append( "," );
				sb.Append( Workers[i].AlreadyMoved ); sb.Append( "," );
				sb.Append( Workers[i].AlreadyBuilt );

				sb.Append( "\r\n" );
			}
			return sb;
		}
		#endregion
}
}
