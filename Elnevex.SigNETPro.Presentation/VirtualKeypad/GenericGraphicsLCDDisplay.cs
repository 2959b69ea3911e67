/*
 * Abstract base for a simulated graphics LCD that draws pixels, lines, boxes and circles onto the
 * inherited _graphics surface and keeps an underline text cursor. The set and draw methods paint
 * in black, while the clear methods repaint with whatever _activeBrush, _activePen and
 * _activeSinglePixel hold at call time. Every drawing call catches any exception and logs it to
 * LogManager instead of throwing. The cursor methods share the _cursorX, _cursorY and _cursorWidth
 * state, so DrawCursor must run before MoveCursorLeft, MoveCursorRight or ClearCursor act on a
 * real position.
 */
using System;
using System.Drawing;

namespace Elnevex.SigNETPro.Presentation.VirtualKeypad
{
	/// <summary>
	/// Abstract
	/// Summary description for GenericGraphicsLCD.
	/// </summary> 
	public abstract class GenericGraphicsLCDDisplay : GenericTextLCDDisplay
	{
		/// <summary>
		/// Pixel widths; UpperCaseCharWidth sets the default cursor width, the minimum erase length
		/// in ClearCursor and the cursor rectangle's height.
		/// </summary>
		private const int UpperCaseCharWidth = 9;
		private const int LowerCaseCharWidth = 7;
		
		/// <summary>
		/// A value of -1 marks that no cursor is shown; RefreshCursor tests only _cursorX for it.
		/// </summary>
		private int _cursorX = -1;
		private int _cursorY = -1;
		private int _cursorWidth;

		public GenericGraphicsLCDDisplay()
		{
		}

		public void LcdPixelSet (int column, int row, int size)
		{
			try
			{
				// A size of zero or less draws nothing, a size of 1 stamps the one-pixel bitmap,
				// and a larger size fills a circle of that diameter whose bounding box starts at
				// (column, row).
				if( size > 0 )
				{
					if( size == 1 )
						_graphics.DrawImage(_singlePixelOn, column, row);
					else
						_graphics.FillEllipse(System.Drawing.Brushes.Black, column, row, size, size);
				}
			}
			catch(Exception ex)
			{
				Elnevex.SigNETPro.TechnicalServices.LogManager.LogManager.Instance.log(TechnicalServices.LogManager.abLogger.typeLog.ERROR,1, "GenericGraphicsLCDDisplay.LcdPixelSet "+ex.Message.ToString());
			}
		}

		/// <summary>
		/// Mirrors LcdPixelSet but paints in the active background pixel or brush, so it erases
		/// what LcdPixelSet drew at the same size.
		/// </summary>
		public void LcdPixelClear (int column, int row, int size)
		{
			try
			{
				if( size > 0 )
				{
					if ( size == 1 )
						_graphics.DrawImage(_activeSinglePixel, column, row);
					else
						_graphics.FillEllipse(_activeBrush, column, row, size, size);
				}
			}
			catch(Exception ex)
			{
				Elnevex.SigNETPro.TechnicalServices.LogManager.LogManager.Instance.log(TechnicalServices.LogManager.abLogger.typeLog.ERROR,1, "GenericGraphicsLCDDisplay.LcdPixelClear "+ex.Message.ToString());
			}
		}

		public void LcdDrawLine (int x1, int y1, int x2, int y2)
		{
			try
			{
				_graphics.DrawLine(System.Drawing.Pens.Black, x1, y1, x2, y2);
			}
			catch(Exception ex)
			{
				Elnevex.SigNETPro.TechnicalServices.LogManager.LogManager.Instance.log(TechnicalServices.LogManager.abLogger.typeLog.ERROR,1, "GenericGraphicsLCDDisplay.LcdDrawLine "+ex.Message.ToString());
			}
		}

		public void LcdDrawLineClear (int x1, int y1, int x2, int y2)
		{
			try
			{
				_graphics.DrawLine(_activePen, x1, y1, x2, y2);
			}
			catch(Exception ex)
			{
				Elnevex.SigNETPro.TechnicalServices.LogManager.LogManager.Instance.log(TechnicalServices.LogManager.abLogger.typeLog.ERROR,1, "GenericGraphicsLCDDisplay.LcdDrawLineClear "+ex.Message.ToString());
			}
		}

		public void LcdDrawBox (int x, int y, int width, int height)
		{
			try
			{
				_graphics.DrawRectangle(System.Drawing.Pens.Black, x, y, width, height);
			}
			catch(Exception ex)
			{
				Elnevex.SigNETPro.TechnicalServices.LogManager.LogManager.Instance.log(TechnicalServices.LogManager.abLogger.typeLog.ERROR,1, "GenericGraphicsLCDDisplay.LcdDrawBox "+ex.Message.ToString());
			}
		}

		public void LcdDrawCircle (int x0, int y0, int radius)
		{
			try
			{
				// DrawEllipse takes (x0, y0) as the top-left of the bounding box and twice the
				// radius as both width and height, so a radius of 10 gives a circle 20 pixels across.
				_graphics.DrawEllipse(System.Drawing.Pens.Black, x0, y0, radius * 2, radius * 2);
			}
			catch(Exception ex)
			{
				Elnevex.SigNETPro.TechnicalServices.LogManager.LogManager.Instance.log(TechnicalServices.LogManager.abLogger.typeLog.ERROR,1, "GenericGraphicsLCDDisplay.LcdDrawCircle "+ex.Message.ToString());
			}
		}

		/// <summary>
		/// The position and width are stored so the move, clear and refresh methods can later erase
		/// or redraw this same underline.
		/// </summary>
		public void DrawCursor(int x, int y, int width)
		{
			_cursorX = x;
			_cursorY = y;
			_cursorWidth = width;
			LcdDrawLine(_cursorX, _cursorY, _cursorX + _cursorWidth, _cursorY);
		} 

		public void DrawCursor(int x, int y)
		{
			// The default underline is UpperCaseCharWidth - 3 = 6 pixels wide.
			DrawCursor(x, y, UpperCaseCharWidth - 3);
		} 

		public void ClearCursor()
		{
			// Erases at least UpperCaseCharWidth - 1 = 8 pixels, so the default underline of 6
			// pixels is fully covered, and the whole of a wider one.
			LcdDrawLineClear(_cursorX, _cursorY, _cursorX + Math.Max(UpperCaseCharWidth - 1, _cursorWidth), _cursorY);

			// Marks the cursor as hidden, so RefreshCursor stops redrawing it.
			_cursorX=-1;
			_cursorY=-1;
		} 

		public void MoveCursorLeft( char currentChar, char newChar )
		{
			// The old underline is erased before the position changes; otherwise it would stay on
			// screen.
			LcdDrawLineClear(_cursorX, _cursorY, _cursorX + _cursorWidth, _cursorY);
			// The cursor steps by its own width, so x = 20 with width 6 moves to 14.
			_cursorX -= _cursorWidth;
			LcdDrawLine(_cursorX, _cursorY, _cursorX + _cursorWidth, _cursorY);
		}

		public void MoveCursorRight( char currentChar, char newChar )
		{
			LcdDrawLineClear(_cursorX, _cursorY, _cursorX + _cursorWidth, _cursorY);
			_cursorX += _cursorWidth;
			LcdDrawLine(_cursorX, _cursorY, _cursorX + _cursorWidth, _cursorY);
		}	

		public void RefreshCursor()
		{
			// Redraws the underline only when a cursor position has been set.
			if(_cursorX!=-1) LcdDrawLine(_cursorX, _cursorY, _cursorX + _cursorWidth, _cursorY);
		}

		public Rectangle GetCursorRectangle()
		{
			// The rectangle uses a fixed top of 10 rather than _cursorY, and a height of
			// UpperCaseCharWidth (9).
			return new System.Drawing.Rectangle(_cursorX, 10, _cursorWidth, UpperCaseCharWidth);
		}

		//////////////////////////////////////////////////////////////////////////////////
		//  Methods that must be overridden by derived classes
		//////////////////////////////////////////////////////////////////////////////////

		public abstract void LcdDrawIcon(int x, int y, string iconName);
		public abstract void DrawWinString( int x, int y, string info, int position );
		public abstract void DrawLogo();

		//////////////////////////////////////////////////////////////////////////////////
		//  Members of this object
		//////////////////////////////////////////////////////////////////////////////////

		protected System.Drawing.Brush _brushNoBacklight;
		protected System.Drawing.Brush _brushBacklit;
		protected System.Drawing.Brush _activeBrush;

		protected System.Drawing.Bitmap _singlePixelOn;
		protected System.Drawing.Bitmap _singlePixelOffGreen;
		protected System.Drawing.Bitmap _singlePixelOffBlue;
		protected System.Drawing.Bitmap _activeSinglePixel;
	}	
}
