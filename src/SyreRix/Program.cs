/*
 * Runs the Windows Forms message loop with a SisterCities form as its window.
 */
using System;
using System.Windows.Forms;

namespace SyreRix
{
	static class Program
	{
		[STAThread]
		static void Main()
		{
			Application.Run( new SisterCities() );
		}
	}
}
