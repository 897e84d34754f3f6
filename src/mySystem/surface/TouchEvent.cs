using System.Collections.Generic;

using bririlin.unity.ui;
using mySystem.util;
using mySystem.ui;

namespace mySystem.surface {
/// <summary> タッチ操作のするコンポーネントのオプション設定クラス。</summary>
public class TouchOption {

	/// <summary> その名の通り。</summary>
	public int flag_;
	public static readonly int FLAG_THROUGH = 1;
	public static readonly int FLAG_MIN_PRIORITY = 1 << 1;
	public static readonly int FLAG_MAX_PRIORITY = 1 << 2;
	public static readonly int FLAG_TOP_PRIORITY = 1 << 3;
	/// <summary> 判定領域の大きさを表示します。</summary>
	public static readonly int FLAG_MARKER = 1 << 4;
	/// <summary> 場面にかかわらず判定領域を探りに来ます。</summary>
	public static readonly int FLAG_CANCEL_SCREEN_LIMIT = 1 << 5;
	public static readonly int FLAG_CANCEL_COMPONENT = 1 << 6;
	public static readonly int FLAG_TOUCH_RECT = 1 << 7;
	public static readonly int FLAG_TOUCH_F_RECT = 1 << 8;
	public static readonly int FLAG_SCROLL_BAR_ADD_MARGIN = 1 << 9;

	/// <summary> ドラッグ使用時のグリッド</summary>
	public int dragGridW, dragGridH;
	/// <summary> ドラッグ使用時のセル情報。</summary>
	public int[] dragCell;

	/// <summary> コンポーネントの追加情報。</summary>
	public int[] args;
	/// <summary> コンポーネントのマージン。</summary>
	public int[] margin_;

	/// <summary> 干渉するコンポーネントビットを立てる。</summary>
	public int collisionBits;

	public int[] extendValues_;

	public bool lock_;

	/// <summary>デフォルトコンストラクタ</summary>
	public TouchOption() {
		init();
	}

	public static List<TouchOption> buffer = new List<TouchOption>();
	public void init() {
		flag_ = 0;
		dragGridW = 0;
		dragGridH = 0;
		dragCell = null;
		args = null;
		margin_ = null;
		collisionBits = 0;
		extendValues_ = null;
		lock_ = false;
	}

	public static TouchOption create() {
		TouchOption tmp = null;
		for(int i=0;i<buffer.Count;i++) {
			if(buffer[i].lock_) continue;
			tmp = buffer[i];
			tmp.init();
			break;
		}
		if(tmp == null) {
			buffer.Add(tmp = new TouchOption());
		}
		tmp.lock_ = true;
		return tmp;
	}

	public static TouchOption create(int[] args) {
		var to = create();
		to.args = args;
		return to;
	}

	public static TouchOption create(int[] args, int flag) {
		var to = create();
		to.args = args;
		to.flag_ = flag;
		return to;
	}

	public static TouchOption create(int flag) {
		var to = create();
		to.flag_ = flag;
		return to;
	}

	/// <summary> ドラッグ用TOコンストラクタ。</summary>
	/// <remarks> ドラッグ用タッチオプション。</remarks>
	/// <param name="gridX"> グリッド幅</param>
	/// <param name="gridY"> グリッド高さ</param>
	public static TouchOption drag(int gridX, int gridY) {
		return drag(gridX, gridY, 0);
	}

	/// <summary> ドラッグ用TOコンストラクタ。</summary>
	/// <param name="gridX"> グリッド幅</param>
	/// <param name="gridY"> グリッド高さ</param>
	/// <param name="flag"> フラグ</param>
	public static TouchOption drag(int gridX, int gridY, int flag) {
		var to = create();
		to.dragGridW = gridX;
		to.dragGridH = gridY;
		to.flag_ = flag;
		return to;
	}
	
	public static TouchOption drag(int x, int y, int w, int h, int xcells, int ycells) {
		return drag(x, y, w, h, xcells, ycells, 0);
	}

	/// <summary> ドラッグ用TOコンストラクタ。</summary>
	/// <param name="x"> 開始Ｘ座標</param>
	/// <param name="y"> 開始Ｙ座標</param>
	/// <param name="w"> 終端Ｘ座標</param>
	/// <param name="h"> 終端Ｙ座標</param>
	/// <param name="xcells"> X方向セル幅</param>
	/// <param name="ycells"> Y方向セル幅</param>
	public static TouchOption drag(int x, int y, int w, int h,
			int xcells, int ycells, int flag) {
		var to = create();
		to.dragCell = new int[]{x, y, w, h, xcells, ycells};
		to.flag_ = flag;
		return to;
	}

	/// <summary> 引数をセットする。</summary>
	public TouchOption arg(int[] args) {
		this.args = args;
		return this;
	}
	/// <summary> フラグをセットする。</summary>
	public TouchOption flag(int flag) {
		flag_ = flag;
		return this;
	}
	/// <summary> マージンをセットする。</summary>
	public TouchOption margin(int left, int right, int top, int bottom) {
		margin_ = new int[]{left, right, top, bottom};
		return this;
	}
	
	public TouchOption collision(int bits) {
		collisionBits |= bits;
		return this;
	}

	public TouchOption extendValues(int[] values) {
		extendValues_ = values;
		return this;
	}
	public TouchOption extendValues(int value) {
		extendValues_ = new []{value};
		return this;
	}

	public void dispose() {
		dragCell = null;
		args = null;
		margin_ = null;
	}
}
/// <summary> タッチコンポーネの詳細パラメータ用のクラス。</summary>
public class TouchComponent {
	public SurfaceBase surface_;
	/// <summary> 識別子。</summary>
	public int id;
	/// <summary> Ｘ座標。</summary>
	public int x;
	/// <summary> Ｙ座標。</summary>
	public int y;
	/// <summary> 幅。</summary>
	public int width;
	/// <summary> 高さ。</summary>
	public int height;
	/// <summary> ユーザーデータ。</summary>
	public int value;
	/// <summary> その他オプション用。</summary>
	public TouchOption option;

	/// <summary> 表示座標。</summary>
	public int paintX=int.MaxValue, paintY=int.MaxValue;
	/// <summary> 表示フレーム。</summary>
	public int paintFrame;

	public bool lock_;

	/// <summary>デフォルトコンストラクタ</summary>
	public TouchComponent() {
		init();
	}

	public void init() {
		paintX = paintY = int.MaxValue;
		surface_ = null;
		id = -1;
		x = 0;
		y = 0;
		width = 0;
		height = 0;
		value = 0;
		option = null;
		paintX = int.MaxValue;
		paintY = int.MaxValue;
		paintFrame = 0;
		lock_ = false;
	}

	/// <summary>
	/// 表示座標を設定<br>integer.MaxValueは非表示扱い
	/// </summary>
	public void setPaint(int x, int y) {
		this.paintX = x;
		this.paintY = y;
	}

	/// <summary>
	/// 表示座標とフレームを設定<br>integer.MaxValueは非表示扱い
	/// </summary>
	public void setPaint(int x, int y, int frame) {
		setPaint(x,y);
		paintFrame = frame;
	}
	
	/// <summary>一意に識別できるキー値を計算取得</summary>
	public long getKey() {
		return getKey(id, value);
	}
	
  /// <summary>一意に識別できるキー値を計算取得</summary>
  public static long getKey(int id, int value) {
		return BitUtil.join(id, value);
	}
	
	public static int getId(long key) {
		return BitUtil.split(key)[0];
	}

	public static int getValue(long key) {
		return BitUtil.split(key)[1];
	}

	public bool check(int bit) {
		int flag = 0;
		if(option != null) {
			flag = option.flag_;
		}
		return (flag & bit) != 0;
	}

	public int getPriority() {
		int priority = 1;
		if(option != null){
			if((option.flag_ & TouchOption.FLAG_MIN_PRIORITY) != 0){
				priority = 0;
			}
			if((option.flag_ & TouchOption.FLAG_MAX_PRIORITY) != 0){
				priority = 2;
			}
			if((option.flag_ & TouchOption.FLAG_TOP_PRIORITY) != 0){
				priority = 3;
			}
		}
		return priority;
	}
}
/// <summary> サーフェスがコンポーネントへ送るタッチイベント。</summary>
/// <remarks>
/// type is one code of a single numbering. SurfaceBase creates the raw codes (PUSH_*, DRAG_*,
/// TOUCH_*, PINCH_*, and 3 and 6 as literals); the TYPE_* names are the same codes under the names
/// the surfaces and forms react to. A touch value (TouchComponent.value, setTouchValue) carries its
/// type in the high 16 bits and its value in the low 16 bits; KEY is the type of a key click.
/// </remarks>
public class TouchEvent {

	/// <summary> タッチ値の種類: キー入力 (low 16 bits: the key id, clicked as 1 &lt;&lt; id).</summary>
	public const int KEY = 0x10000;

	/// <summary> The touch began on the component (pressed there, or moved onto it from a start inside it).</summary>
	public const int PUSH_S = 0;
	/// <summary> The finger was lifted over the component.</summary>
	public const int PUSH_C = 1;
	/// <summary> The finger came onto the component (pressed there or moved onto it).</summary>
	public const int PUSH_E = 2;
	/// <summary> Moving over a component whose touch began elsewhere.</summary>
	public const int DRAG_OVER = 4;
	/// <summary> Lifted over the component the touch began on (a click).</summary>
	public const int DRAG_S = 5;
	/// <summary> Drag by whole grid steps; dx, dy are the steps since the last step (the map's drag(1, 1) camera reads it as 8).</summary>
	public const int DRAG_GRID = 8;
	/// <summary> Drag; dx, dy are the distance from where the touch began.</summary>
	public const int DRAG_MOVE = 7;
	/// <summary> Drag over a cell area; dx, dy are the cell under the finger.</summary>
	public const int DRAG_MOVE_CELL = 9;
	/// <summary> The touched component was not registered again (it disappeared).</summary>
	public const int TOUCH_OUT = 10;
	/// <summary> Two fingers came down on the component.</summary>
	public const int PINCH_BEGIN = 11;
	/// <summary> Pinch; pinch is the change of the finger distance.</summary>
	public const int PINCH_MOVE = 12;
	/// <summary> Sent every frame while the component stays touched.</summary>
	public const int TOUCH_MOVE_E = 13;

	public const int TYPE_DOWN = PUSH_S;
	/// <summary> The finger is over the component: choices follow it.</summary>
	public const int TYPE_UP = PUSH_E;
	public const int TYPE_RELEASE = PUSH_C;
	/// <summary> The touch left the component, lifted or moved off (SurfaceBase's literal 3).</summary>
	public const int TYPE_OUT = 3;
	public const int TYPE_CLICK = DRAG_S;
	/// <summary> A touch that began on the component ended, lifted or moved off (SurfaceBase's literal 6).</summary>
	public const int TYPE_CANCEL = 6;
	public const int TYPE_DRAG_UP = DRAG_GRID;
	public const int TYPE_DRAG_DOWN = DRAG_MOVE_CELL;
	public const int TYPE_HIDE = TOUCH_OUT;

	/// <summary> 種類。</summary>
	public int type;
	/// <summary> 対象のコンポーネント。</summary>
	public TouchComponent component;
	/// <summary> 座標（サーフェス内のゲーム単位）。</summary>
	public int x, y;
	/// <summary> ドラッグ量。</summary>
	public int dx, dy;
	/// <summary> ピンチ量。</summary>
	public int pinch;
	/// <summary> ピンチ開始時と現在の２点 {x, y}（ピンチ用イベントのみ）。</summary>
	public int[][] pinchPointBegin_;
	public int[][] pinchPointNow_;

	/// <summary>デフォルトコンストラクタ</summary>
	public TouchEvent() {
		init();
	}

	public void init() {
		type = -1;
		component = null;
		x = 0;
		y = 0;
		dx = 0;
		dy = 0;
		pinch = 0;
		clearPoints(pinchPointBegin_);
		clearPoints(pinchPointNow_);
	}

	private static void clearPoints(int[][] points) {
		if(points == null) {
			return;
		}
		for(int i=0;i<points.Length;i++) {
			System.Array.Clear(points[i], 0, points[i].Length);
		}
	}

	/// <summary> タッチが続いている間のイベントかどうか。</summary>
	public bool isPositive() {
		switch(type) {
		case PUSH_S:
		case PUSH_E:
		case DRAG_OVER:
		case DRAG_GRID:
		case DRAG_MOVE:
		case DRAG_MOVE_CELL:
		case PINCH_BEGIN:
		case PINCH_MOVE:
		case TOUCH_MOVE_E:
			return true;
		}
		return false;
	}
}
}
