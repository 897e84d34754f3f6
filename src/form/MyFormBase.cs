/*
 * Provides the shared base for game forms. init caches the application, app data, canvas, form
 * manager, view and pad singletons that the other members read, so it must run before any drawing
 * or touch handling. update and draw only advance wrapping frame counters. drawWindow has apdat_
 * draw a titled window, then lays out its outer and inner box edges in one reused int array
 * indexed by the WNDRET_ constants. Touch values travel as a type in the high bits and a value in
 * the low 16 bits, and map onto system settings in apdat_. The static helpers format numbers with
 * comma grouping, unit suffixes and translated text.
 */
using System;
using bririlin.unity.form;
using bririlin.unity.ui;
using mySystem.ui;
using appli.surface;
using mySystem.util;
using appli.resource;
using mySystem.common;
using mySystem.surface;


namespace form
{
	public class MyFormBase : FormBase
	{
		/// <summary>
		/// Window flag bits, ORed together in drawWindow's flag argument; drawWindow sets both
		/// arrow bits itself when pageMax exceeds 1.
		/// </summary>
		protected static readonly int WNDFLAG_LEFT_ARW = 1;
		protected static readonly int WNDFLAG_RIGHT_ARW = 2;

		protected static readonly int WNDFLAG_BOX = 4;

		/// <summary>
		/// Pixel height of the title bar. It is added when placing the inner box top and when
		/// checking whether the window fits the game height.
		/// </summary>
		protected static readonly int TITLE_HEIGHT = 21;

		/// <summary>
		/// Indices into the array drawWindow returns. WNDRET_BOX_END is not a slot; it is the array
		/// length, 12.
		/// </summary>
		protected static readonly int WNDRET_TOP = 0;
		protected static readonly int WNDRET_RIGHT = 1;
		protected static readonly int WNDRET_BOTTOM = 2;
		protected static readonly int WNDRET_LEFT = 3;
		protected static readonly int WNDRET_WIDTH = 4;
		protected static readonly int WNDRET_HEIGHT = 5;
		protected static readonly int WNDRET_BOX_TOP = 6;
		protected static readonly int WNDRET_BOX_RIGHT = 7;
		protected static readonly int WNDRET_BOX_BOTTOM = 8;
		protected static readonly int WNDRET_BOX_LEFT = 9;
		protected static readonly int WNDRET_BOX_WIDTH = 10;
		protected static readonly int WNDRET_BOX_HEIGHT = 11;
		protected static readonly int WNDRET_BOX_END = 12;


		/// <summary>
		/// The application.
		/// </summary>
		protected IApplication app_;
		/// <summary>
		/// The apdat.
		/// </summary>
		protected AppData apdat_;
        /// <summary>
		/// The gc.
		/// </summary>
		protected MyCanvas gc_;

		/// <summary>
		/// Read-only alias of gc_, so it is null until init has run.
		/// </summary>
		protected MyCanvas canvas_
		{
			get{ return gc_; } 
		}

		/// <summary>
		/// The form manager.
		/// </summary>
		protected FormManager formMan_;
		/// <summary>
		/// The view.
		/// </summary>
		protected GameView view_;
		/// <summary>
		/// The pad.
		/// </summary>
		protected GamePad pad_;

		/// <summary>
		/// The update.
		/// </summary>
		protected int update_;
		/// <summary>
		/// The draw.
		/// </summary>
		protected int draw_;

		/// <summary>
		/// The bv.
		/// </summary>
		protected SubForm bv;
		/// <summary>
		/// The bw.
		/// </summary>
		protected int bw;
		/// <summary>
		/// The arw frame.
		/// </summary>
		protected int arwFrame_;
		/// <summary>
		/// The init flag.
		/// </summary>
		protected bool InitFlag;

		/// <summary>
		/// Initializes a new instance of the <see cref="form.MyFormBase"/> class.
		/// </summary>
		/// <param name="id">Identifier.</param>
		protected MyFormBase(int id):base(id)
		{
		}

		/// <summary>
		/// Caches the singletons the rest of the class uses and resets bw to -1. An override should
		/// call it first, because drawWindow, active and the touch methods dereference these
		/// fields.
		/// </summary>
		public override bool init()
		{
			app_ = IApplication.getCurrentApp();
			apdat_ = AppData.getInstance();
			gc_ = MyCanvas.getInstance();
			formMan_ = FormManager.getInstance();
			view_ = SurfaceManager.view_;
			pad_ = SurfaceManager.gpad_;
			
			// -1 marks that no result has been passed to pop(int) yet.
			bw = -1;

			gc_.decideKeyState();

			// The view is taken off the touch effect manager both here and in finish.
			TouchEffectManager tem = TouchEffectManager.getInstance();
			tem.removeSurface(view_);

			return true;
		}

		public override bool update()
		{
			// Wraps to 0 instead of overflowing: at int.MaxValue - 1 the sum is int.MaxValue,
			// whose remainder is 0.
			update_ = (update_ + 1) % int.MaxValue;
			return true;
		}

		public override void draw(Graphics g)
		{
			draw_ = (draw_ + 1) % int.MaxValue;
		}

		public override bool resume()
		{
			return true;
		}

		public override bool finish()
		{
			TouchEffectManager tem = TouchEffectManager.getInstance();
			tem.removeSurface(view_);

			return true;
		}

		/// <summary>
		/// Returns value as decimal text, grouped in threes with commas when cs is true. The sign
		/// is stripped first so the grouping loop sees only digits. Example: -1234567 with cs gives
		/// "1,234,567", and then "-" is prefixed. For long.MinValue the negation stays negative and
		/// Math.Abs throws OverflowException.
		/// </summary>
		public static string unit( long value , bool cs ){
			bool mi;
			string str;

			if( value < 0 ){
				mi = true;
				value = -value;
			}else{
				mi = false;
			}

			str = Math.Abs(value).ToString();

			if( cs ){
				string digits =  str;
				str = string.Empty;
				int i;
				// Walks the digits from the rightmost, prepending each one and a comma before
				// every third. For "1234", i = 3 prepends "," and then "1", giving "1,234".
				for( i = 0 ; i < digits.Length ; i++ ){
					if( i > 0 && i % 3 == 0 ){
						str = "," + str;
					}
					str = digits[digits.Length - i - 1] + str;
				}
			}

			if( mi ){
				str = "-" + str;
			}
			return str;
		}

		/// <summary>
		/// Shorthand for unit with grouping on; YEN and UNI use it.
		/// </summary>
		protected static string comma( long value ){
			return unit(value,true);
		}

		protected string format(string str, int len)
		{
			return StringUtil.formatString(str,len);
		}

		protected string format(string str, int len, char padding)
		{
			return StringUtil.formatString(str,len,padding);
		}

		protected string format(int v, int len)
		{
			return StringUtil.formatString(v.ToString(),len);
		}

		protected string format(int v, int len, char padding)
		{
			return StringUtil.formatString(v.ToString(),len,padding);
		}

		protected string format(long v, int len)
		{
			return StringUtil.formatString(v.ToString(),len);
		}

		protected string format(long v, int len, char padding)
		{
			return StringUtil.formatString(v.ToString(),len,padding);
		}

		/// <summary>
		/// Replace the specified text and arg.
		/// </summary>
		/// <param name="text">Text.</param>
		/// <param name="arg">Argument.</param>
		public static string replace( string text , string arg ){
			return StringUtil.replace(text,arg);
		}

		public string replace( string text , string oldStr , string newStr ){
			return StringUtil.replace(text,oldStr,newStr);
		}

		/// <summary>
		/// True only when FormManager reports this form at the top and the application has focus.
		/// </summary>
		protected bool active()
		{
			FormManager mgr = FormManager.getInstance();
            return this == mgr.getTopForm() && app_.focus();
        }

		/// <summary>
		/// Unlike the overloads with commands, this one does not keep the dialog in bv.
		/// </summary>
		protected bool push( string text ){
			return push(SubForm.makeDialog(text));
		}

		protected bool push( string text , string cmds ){
			bv = SubForm.makeDialog(text,cmds);
			return push(bv);
		}

		protected bool push( string text , string cmds , int defaultSelect ){
			bv = SubForm.makeDialog(text,cmds,defaultSelect);
			return push(bv);
		}

		/// <summary>
		/// Stores result in bw and then does the base pop; bw stays -1 from init until this is
		/// called.
		/// </summary>
		protected bool pop( int result ){
			bw = result;
			return pop();
		}

		/// <summary>
		/// True when any bit of bit is also set in flag. For bit 6 and flag 4 it is true.
		/// </summary>
		protected bool check( int flag , int bit ){
			return(!(( flag & bit ) == 0 ));
		}

		protected static bool jp()
		{
			return Language.japanese();
		}

		protected static bool en()
		{
			return Language.english();
		}

		/// <summary>
		/// The low 16 bits can carry a value packed by tv, so they are cleared before matching;
		/// tv(0x70000, 3) = 0x70003 still reads the game speed slot. Type 0x10000 always reads 0.
		/// An unknown type throws only when Config.PRINT is set; otherwise it returns 0.
		/// </summary>
		public override int getTouchValue( int type , int index ){
			type &= ~0xFFFF;

			switch( type ){
			case 0x10000	:return 0;
			case 0x70000	:return apdat_.systemSettingInfo_[( AppData.SYSTEM_GAME_SPEED )];
			case 0x80000	:return apdat_.systemSettingInfo_[( AppData.SYSTEM_BGM_VOLUME )];
			case 0x90000	:return apdat_.systemSettingInfo_[( AppData.SYSTEM_SE_VOLUME )];
			case 0xC0000	:return apdat_.systemSettingInfo_[( AppData.SYSTEM_USE_VIB )];
			}

			if(Config.PRINT)
			throw new ArgumentException("getTouchValue() : not found value type ("+type+")");

			return 0;
		}

		/// <summary>
		/// Uses the same type masking as getTouchValue, with the value passed separately. Type
		/// 0x10000 sends a key click for bit number value, so value 4 clicks mask 16. The other
		/// known types overwrite the matching system setting. Unknown types throw only with
		/// Config.PRINT.
		/// </summary>
		public override void setTouchValue( int type , int value ){
			type &= ~0xFFFF;

			switch( type ){
			case 0x10000	:gc_.keyClick(1<<value);break;
			case 0x70000	:apdat_.systemSettingInfo_[( AppData.SYSTEM_GAME_SPEED )] = value;break;
			case 0x80000	:apdat_.systemSettingInfo_[( AppData.SYSTEM_BGM_VOLUME )] = value;break;
			case 0x90000	:apdat_.systemSettingInfo_[( AppData.SYSTEM_SE_VOLUME )] = value;break;
			case 0xC0000	:apdat_.systemSettingInfo_[( AppData.SYSTEM_USE_VIB )] = value;break;
			default:
				if(Config.PRINT)
				throw new ArgumentException("setTouchValue() : not found value type ("+type+")");
				break;
			}
		}

		public virtual bool onTouchEvent(TouchEvent e)
		{
			return true;
		}

		/// <summary>
		/// Packs value into the low 16 bits of type. Because value is masked, -1 becomes 0xFFFF and
		/// larger values lose their high bits.
		/// </summary>
		public int tv( int type , int value ){
			return type|(value&0xFFFF);
		}


		/// <summary>
		/// Draws the window.
		/// </summary>
		/// <returns>The window.</returns>
		/// <param name="g">Graphics.</param>
		/// <param name="width">Width.</param>
		/// <param name="height">Height.</param>
		/// <param name="title">Title.</param>
		/// <param name="sideSpace">Side space.</param>
		/// <param name="topSpace">Top space.</param>
		/// <param name="bottomSpace">Bottom space.</param>
		/// <param name="flag">Flag.</param>
		protected int[] drawWindow( Graphics g , int width , int height , string title , int sideSpace , int topSpace , int bottomSpace , int flag )
		{
			// Forwards with barArwSpace -1, page 0 and pageMax -1, so no page counter is added.
			return drawWindow(g,width,height,title,sideSpace,topSpace,bottomSpace,-1,flag,0,-1);
		}

		/// <summary>
		/// Draws the window.
		/// </summary>
		/// <returns>The window.</returns>
		/// <param name="g">Graphics.</param>
		/// <param name="width">Width.</param>
		/// <param name="height">Height.</param>
		/// <param name="title">Title.</param>
		/// <param name="sideSpace">Side space.</param>
		/// <param name="topSpace">Top space.</param>
		/// <param name="bottomSpace">Bottom space.</param>
		/// <param name="flag">Flag.</param>
		/// <param name="page">Page.</param>
		/// <param name="pageMax">Page max.</param>
		protected int[] drawWindow( Graphics g , int width , int height , string title , int sideSpace , int topSpace , int bottomSpace , int flag , int page , int pageMax )
		{
			// Forwards with barArwSpace -1 and keeps the page arguments.
			return drawWindow(g,width,height,title,sideSpace,topSpace,bottomSpace,-1,flag,page,pageMax);
		}

		/// <summary>
		/// Draws the window.
		/// </summary>
		/// <returns>The window.</returns>
		/// <param name="g">Graphics.</param>
		/// <param name="width">Width.</param>
		/// <param name="height">Height.</param>
		/// <param name="title">Title.</param>
		/// <param name="sideSpace">Side space.</param>
		/// <param name="topSpace">Top space.</param>
		/// <param name="bottomSpace">Bottom space.</param>
		/// <param name="barArwSpace">Bar arw space.</param>
		/// <param name="flag">Flag.</param>
		protected int[] drawWindow( Graphics g , int width , int height , string title , int sideSpace , int topSpace , int bottomSpace , int barArwSpace , int flag )
		{
			// Forwards with page 0 and pageMax -1, so no page counter is added.
			return drawWindow(g,width,height,title,sideSpace,topSpace,bottomSpace,barArwSpace,flag,0,-1);
		}

		/// <summary>
		/// One array is reused for every call, so each drawWindow result overwrites the previous
		/// one. Copy it if it must outlive the next call.
		/// </summary>
		private int[] drawWindow_tmp;

		/// <summary>
		/// Draws the window.
		/// </summary>
		/// <returns>The window.</returns>
		/// <param name="g">Graphics.</param>
		/// <param name="width">Width.</param>
		/// <param name="height">Height.</param>
		/// <param name="title">Title.</param>
		/// <param name="sideSpace">Side space.</param>
		/// <param name="topSpace">Top space.</param>
		/// <param name="bottomSpace">Bottom space.</param>
		/// <param name="barArwSpace">Bar arw space.</param>
		/// <param name="flag">Flag.</param>
		/// <param name="page">Page.</param>
		/// <param name="pageMax">Page max.</param>
		protected int[] drawWindow( Graphics g , int width , int height , string title , int sideSpace , int topSpace , int bottomSpace , int barArwSpace , int flag , int page , int pageMax )
		{
			// Allocated once, on first use, with WNDRET_BOX_END slots.
			if( drawWindow_tmp == null ){
				drawWindow_tmp = new int[WNDRET_BOX_END];
			}

			// A pageMax of 1 or more appends a 1-based counter, so page 0 of 3 adds " 1/3".
			// Outside Japanese, barArwSpace also widens by 10.
			if( pageMax >= 1 ){
				title += " " + (page+1) + "/" + pageMax;
				if( ! jp() ) barArwSpace += 10;
			}

			// Both page arrows are forced on only when there are two or more pages.
			if( pageMax > 1 ){
				flag |= WNDFLAG_LEFT_ARW|WNDFLAG_RIGHT_ARW;
			}

			// my is the bottom edge the window would reach. When it passes the game height, oy
			// becomes the negative shift that lifts the window back. Example: origin Y 200 and
			// height 100 give my 327; with game height 320, oy is -7.
			int oy = 0;
			int my = g.getOriginY() + height + TITLE_HEIGHT + 6;
			if( my > view_.getGameHeight() )
			{
				oy = view_.getGameHeight() - my;
			}

			// apdat_ draws the frame and title. Its result gives the left edge in slot 0 and the
			// top in slot 1, and every edge below is built from these.
			int[] ret = apdat_.DrawWindow(g,width,height,oy,title);

			if( apdat_.isTopForm(this) )
			{
				// arwFrame_ advances only while apdat_ reports this form as the top one.
				arwFrame_ = (arwFrame_+1)%int.MaxValue;
				int larw = 120 - barArwSpace - 6 - arwFrame_%20/5;
				int rarw = 120 + barArwSpace + 3 + arwFrame_%20/5;

				if( barArwSpace == -1 )
				{
					larw = 120 - width/2 + 15 - draw_%20/5;
					rarw = 120 + width/2 - 15 + draw_%20/5 - 5;
				}
			}

			// Outer edges. Width and height are inclusive counts, so WNDRET_WIDTH is width + 1.
			// Example: left 20, top 40, width 200, height 100 and topSpace 4 give right 220,
			// bottom 142, WIDTH 201 and HEIGHT 103.
			drawWindow_tmp[WNDRET_TOP] 		= ret[1];
			drawWindow_tmp[WNDRET_LEFT] 	= ret[0];
			drawWindow_tmp[WNDRET_RIGHT] 	= drawWindow_tmp[WNDRET_LEFT]+width;
			drawWindow_tmp[WNDRET_BOTTOM]	= drawWindow_tmp[WNDRET_TOP]+height+topSpace-2;
			drawWindow_tmp[WNDRET_WIDTH]	= drawWindow_tmp[WNDRET_RIGHT]-drawWindow_tmp[WNDRET_LEFT]+1;
			drawWindow_tmp[WNDRET_HEIGHT]	= drawWindow_tmp[WNDRET_BOTTOM]-drawWindow_tmp[WNDRET_TOP]+1;

			// Inner box: inset by sideSpace on both sides, by topSpace plus the title bar at the
			// top, and by bottomSpace at the bottom. Continuing with sideSpace 8 and bottomSpace
			// 6: left 28, right 212, top 65, bottom 136, width 185, height 72.
			drawWindow_tmp[WNDRET_BOX_LEFT]		= drawWindow_tmp[WNDRET_LEFT]+sideSpace;
			drawWindow_tmp[WNDRET_BOX_RIGHT]		= drawWindow_tmp[WNDRET_RIGHT]-sideSpace;
			drawWindow_tmp[WNDRET_BOX_TOP]		= drawWindow_tmp[WNDRET_TOP]+topSpace+TITLE_HEIGHT;
			drawWindow_tmp[WNDRET_BOX_BOTTOM]		= drawWindow_tmp[WNDRET_BOTTOM]-bottomSpace;
			drawWindow_tmp[WNDRET_BOX_WIDTH]		= drawWindow_tmp[WNDRET_BOX_RIGHT]-drawWindow_tmp[WNDRET_BOX_LEFT]+1;
			drawWindow_tmp[WNDRET_BOX_HEIGHT]	= drawWindow_tmp[WNDRET_BOX_BOTTOM]-drawWindow_tmp[WNDRET_BOX_TOP]+1;

			// The box is drawn only when WNDFLAG_BOX is in flag; its edges are returned either
			// way.
			if( BitUtil.check(flag,WNDFLAG_BOX) )
			{
				apdat_.DrawBox(g,drawWindow_tmp[WNDRET_BOX_LEFT],drawWindow_tmp[WNDRET_BOX_TOP],drawWindow_tmp[WNDRET_BOX_RIGHT],drawWindow_tmp[WNDRET_BOX_BOTTOM]);
			}

			return drawWindow_tmp;
		}

		public static int getBoxHeaderY(int boxTop)
		{
			return boxTop-16;
		}

		/// <summary>
		/// Y for a footer 4 below a box bottom; box bottom 136 gives 140.
		/// </summary>
		public static int getBoxFooterY(int boxBottom)
		{
			return boxBottom+4;
		}

		/// <summary>
		/// Translates text through Language. The other overloads pass the translation and one
		/// argument to StringUtil.replace, converting an int argument with ToString.
		/// </summary>
		public static string LT( string text )
		{
			return Language.translateText(text);
		}

		public static string LT( string text , string arg )
		{
			return replace(Language.translateText(text),arg);
		}

		public static string LT( string text , int arg )
		{
			return replace(Language.translateText(text),arg.ToString());
		}

		public TextFormat LF( string format ){
			return TextFormat.create(format);
		}

		/// <summary>
		/// Picks a text format that fits text within width, or returns null in Japanese. A given
		/// format that already fits is returned as is. Otherwise the search starts one below that
		/// format's font value, or at the font height, and keeps the format's second comma field.
		/// </summary>
		public TextFormat LF( string format , Graphics g , string text , int width )
		{
			if( Language.japanese() )
			{
				return null;
			}

			Font font = g.getFont();

			int h = font.getHeight();

			string step = string.Empty;
			if( format != null ){
				TextFormat tf = LF(format);
				if( font.stringWidth(tf,text) <= width )
				{
					return tf;
				}
				if( tf.getFont() != -1 ){
					h = tf.getFont()-1;
				}

				// Takes the field after the first comma up to the next one, so "10,2,+1" yields
				// "2". A missing or empty field leaves step empty.
				int pluspos = format.IndexOf(',');
				if( pluspos != -1 ){
					pluspos++;
					int nextpos = format.IndexOf(',',pluspos);
					if( nextpos == -1 ){
						nextpos = format.Length;
					}
					if( pluspos < nextpos ){
						step = format.Substring(pluspos,nextpos-pluspos);
					}
				}
			}

			TextFormat ret = null; 
			// Tries sizes from h down to 2, with an offset of (12 - h + 1) / 2; h 8 with an empty
			// step gives "8,,+2". If no size fits, the size-2 format is returned, and if h starts
			// at 1 or below, the result is null.
			for(; h > 1 ; h-- ){
				ret = LF(h + "," + step + ",+" + ( ( 12 - h + 1 ) / 2 ));
				if( font.stringWidth(ret,text) <= width ){
					break;
				}
			}

			return ret;
		}

		public static string YEN( string text , long value )
		{
			return YEN(text,value,true);
		}

		public static string YEN( long value , string text )
		{
			return YEN(text,value,true);
		}

		public static string YEN( long value )
		{
			return YEN("\u5186",value,true);
		}

		public static string YEN( long value , bool comma )
		{
			return YEN("\u5186",value,comma);
		}

		public static string YEN( long value , string text , bool comma )
		{
			return YEN(text,value,comma);
		}

		public static string YEN( string text , long value , bool commaSep )
		{
			const bool USD = false;

			if( text.Equals("\u4E07\u5186") || text.Equals("\u4E07") ){
				if( USD ){
					return "$" + ( commaSep ? comma(value/10) : ( ( value/10 ) + "" ) ) + "."  + value%10 + "k";
				}else if( ! jp() ) {
					return "\u00A5" + ( commaSep ? comma(value*10) : ( ( value*10 ) + "" ) ) + "k";
				}
			}else if( text.Equals("\u5186" ) ){
				if( USD ){
					return "$" + ( commaSep ? comma(value/100) : ( ( value/100 ) + "" ) );
				}else if( ! jp() ) {
					return "\u00A5" + ( commaSep ? comma(value) : ( value + "" ) );
				}
			}else if( text.Equals("\\" ) ){
				if( USD ){
					return "$" + ( commaSep ? comma(value/100) : ( ( value/100 ) + "" ) );
				}else if( ! jp() ) {
					return "\u00A5" + ( commaSep ? comma(value) : ( value + "" ) );
				}else {
					return "\\" + ( commaSep ? comma(value) : ( value + "" ) );
				}
			}
			if( USD ){
				return ( commaSep ? comma(value/100) : ( ( value/100 ) + "" ) ) + text;
			}
			return ( commaSep ? comma(value) : ( value + "" ) ) + text;
		}

		public static string UNI( string text , long value )
		{
			return UNI(text,value,true);
		}

		public static string UNI( string text , long value , bool commaSep )
		{
			if( jp() ) return ( commaSep ? comma(value) : ( value + "" ) ) + text;
			if( text.Contains("\u4E07") ){
				return ( commaSep ? comma(value*10) : ( ( value * 10 ) + "" ) ) + "k";
			}
			return ( commaSep ? comma(value) : ( value + "" ) );
		}

		/// <summary>
		/// Gets my identifier.
		/// </summary>
		/// <returns>My identifier.</returns>
		public int getMyNum(){
			return id_;
		}

		/// <summary>
		/// Gets the init flag.
		/// </summary>
		/// <returns><c>true</c>, if init flag was gotten, <c>false</c> otherwise.</returns>
		public bool getInitFlag()
		{
			// Nothing in this class sets InitFlag except setInitFlag.
			return InitFlag;
		}

		/// <summary>
		/// Sets the init flag.
		/// </summary>
		/// <param name="b">The init flag.</param>
		public void setInitFlag( bool b )
		{
			InitFlag = b;
		}
	}

}
