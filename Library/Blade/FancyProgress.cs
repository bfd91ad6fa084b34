/*
 * Draws a bordered orange bar split into thirds and fills one third according to an integer State
 * of 1, 2 or 3. Each resize rebuilds three horizontal gradient brushes matching the segment
 * rectangles. Setting State stores the value and draws the chosen segment at once with its
 * gradient. The Paint handler redraws the same layout with flat red, green or blue instead.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Drawing2D;


namespace Blade
{
	public class FancyProgress : System.Windows.Forms.UserControl
	{
		private int state;
		private System.Drawing.Drawing2D.LinearGradientBrush area1B;
		private System.Drawing.Drawing2D.LinearGradientBrush area2B;
		private System.Drawing.Drawing2D.LinearGradientBrush area3B;

		private System.ComponentModel.Container components = null;

		public FancyProgress()
		{
			InitializeComponent();
			// Builds the brushes before State is first set, since the setter fills with area1B and
			// would otherwise use a null brush.
			FancyProgress_SizeChanged( this, null );
			State = 1;
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null ) 
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.Name = "FancyProgress";
			this.Size = new System.Drawing.Size(288, 24);
			this.SizeChanged += new System.EventHandler(this.FancyProgress_SizeChanged);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.FancyProgress_Paint);
		}
		#endregion

		//=========================================================
		// Event Handlers
		//=========================================================
		private void FancyProgress_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			// Integer division sets the segment width. For example, width 288 gives w = 96, so
			// segments start at x 1, 96 and 192, and the third is w-1 wide to stay inside the
			// border.
			int w = this.Size.Width/3;

			e.Graphics.FillRectangle( Brushes.Orange, 0, 0, this.Width, this.Height );
			e.Graphics.DrawRectangle( Pens.Black, 0, 0, this.Width-1, this.Height-1 );
		
			// Any state other than 1, 2 or 3 leaves only the background and border.
			if ( 1 == state )
				e.Graphics.FillRectangle( Brushes.Red, 1, 1, w, this.Height-2 );
			else if ( 2 == state )
				e.Graphics.FillRectangle( Brushes.Green, w, 1, w, this.Height-2 );
			else if ( 3 == state )
			    e.Graphics.FillRectangle( Brushes.Blue, 2*w, 1, w-1, this.Height-2 );

			Console.WriteLine( "Paint called" );
		}

		private void FancyProgress_SizeChanged(object sender, System.EventArgs e)
		{
			int w = this.Size.Width/3;

			// Each brush rectangle matches its fill rectangle, so the gradient runs light to dark
			// across exactly that segment.
			area1B = new LinearGradientBrush( 
				new Rectangle( 1, 1, w, this.Height-2 ),
				Color.LightCoral,
				Color.DarkRed, 
				LinearGradientMode.Horizontal );

			area2B = new LinearGradientBrush( 
				new Rectangle( w, 1, w, this.Height-2 ),
				Color.LightGreen,
				Color.DarkGreen,
				LinearGradientMode.Horizontal );

			area3B = new LinearGradientBrush( 
				new Rectangle( 2*w, 1, w-1, this.Height-2 ),
				Color.LightBlue,
				Color.DarkBlue, 
				LinearGradientMode.Horizontal );
		}

		//======================================================
		// Properties
		//======================================================
		public int State
		{
			get { return this.state; }
			set 
			{ 
				this.state = value;

				// Drawing here happens outside a Paint event, so the next Paint call replaces it
				// with the flat colours. The Graphics is disposed at the end of the setter.
				Graphics g = this.CreateGraphics();

				int w = this.Size.Width/3;

				g.FillRectangle( Brushes.Orange, 0, 0, this.Width, this.Height );
				g.DrawRectangle( Pens.Black, 0, 0, this.Width-1, this.Height-1 );
		
				if ( 1 == state )
					g.FillRectangle( area1B, 1, 1, w, this.Height-2 );
				else if ( 2 == state )
					g.FillRectangle( area2B, w, 1, w, this.Height-2 );
				else if ( 3 == state )
					g.FillRectangle( area3B, 2*w, 1, w-1, this.Height-2 );

				g.Dispose();
				Console.WriteLine( "State reset called" );
			}
		}
	}
}
