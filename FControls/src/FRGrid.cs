/*
 * A Grid subclass whose constructor sets nothing on the grid.
 */
using System.Windows;
using System.Windows.Controls;


namespace FControls
{
	public class FRGrid : Grid	
	{	   
		public FRGrid()
		{
           MyControlStruct myCStruct = new MyControlStruct();
		}			
	}	
}
