using System;
using System.Collections.Generic;
using bririlin.unity.ui;
using appli.resource;
using mySystem.util;

namespace mySystem.surface
{

	public abstract class SurfaceBase
	{
		private int x_;
		private int y_;
		private int width_;
		private int height_;
		protected int scaleRatio_;
		
		private List<TouchComponent> componentBuffer_;
		private List<TouchComponent> components_;
		private List<TouchPoint> startTouchList_;
		private List<TouchPoint> lastTouchList_;
		private List<TouchPoint> touchListBuffer_;
		private bool touch_;
		private List<TouchEvent> touchEvents_;
		private List<TouchEvent> taskBuffer_;
		private List<TouchEvent>[] touchEventBuffer_;
		private int[] touchEventBufferNum_;
		
		private MotionEventRecord start_;
		private MotionEventRecord last_;
		
		private MotionEventRecord[] delay_;
		private int delayNum_;
		
		private bool lock_;
		private bool multiTouchEnable_ = true;
		private int[][] pinchPointer_ = { new int[] {0,0,-1}, new int[] {0,0,-1} };
		private int[][] pinchStartPoint_ = { new int[2], new int[2] };
		private bool pinchStart_ = false;
		private int pinchDistance_;
		private int touchOffset_ = 0;
		
		public int lastTouchX;
		public int lastTouchY;
		public bool registTouch;
		
		public abstract void draw(mySystem.ui.Graphics g);
		public abstract bool isGameSurface();
		
		protected SurfaceBase()
		{
			componentBuffer_ = new List<TouchComponent>();
			components_ = new List<TouchComponent>();
			start_ = new MotionEventRecord();		
			last_ = new MotionEventRecord();

			startTouchList_ = new List<TouchPoint>();
			lastTouchList_ = new List<TouchPoint>();
			touchListBuffer_ = new List<TouchPoint>();
			
			touchEvents_ = new List<TouchEvent>();
			
			scaleRatio_ = 100;
			
			delay_ = new MotionEventRecord[0];
			delayNum_ = 0;
			lock_ = false;
			touchEventBuffer_ = new List<TouchEvent>[] {new List<TouchEvent>(),new List<TouchEvent>()}; 

			touchEventBufferNum_ = new int[2];
		}
		
		/// <summary>
		/// Called when [touch event].
		/// </summary>
		/// <param name='ev'>
		/// Ev.
		/// </param>
		protected abstract void onTouchEvent(TouchEvent ev);
		public int mouseState_ = 0;

		// ローカル変数を削って高速化してみる。
		private static MotionEventRecord onReceiveTouchEvent_tmp = new MotionEventRecord();
		
		/// <summary>
		/// Checks the touch identifier.
		/// </summary>
		/// <returns>
		/// <c>true</c>, if touch identifier was checked, <c>false</c> otherwise.
		/// </returns>
		/// <param name='list'>
		/// List.
		/// </param>
		/// <param name='id'>
		/// Identifier.
		/// </param>
		private bool checkTouchId(List<TouchPoint> list,int id) {
			return searchTouchId(list,id) != -1;
		}
		
		/// <summary>
		/// Gets the touch event by identifier.
		/// </summary>
		/// <returns>
		/// The touch event identifier.
		/// </returns>
		/// <param name='id'>
		/// Identifier.
		/// </param>
		/// <param name='type'>
		/// Type.
		/// </param>
		protected TouchEvent getTouchEventId(int id,int type) {
			
			for(int i=0;i<touchEvents_.Count;i++) {
				TouchEvent ev = touchEvents_[i];
				if(ev.component.id != id) {
					continue;
				}
				if(type == -1 || ev.type == type) {
					return ev;
				}
			}
			return null;
		}
		
		/// <summary>
		/// Gets the touch event by key.
		/// </summary>
		/// <returns>
		/// The touch event key.
		/// </returns>
		/// <param name='key'>
		/// Key.
		/// </param>
		/// <param name='type'>
		/// Type.
		/// </param>
		protected TouchEvent getTouchEventKey(long key,int type) {
			
			for(int i=0;i<touchEvents_.Count;i++) {
				TouchEvent ev = touchEvents_[i];
				if(ev.component.getKey() != key) {
					continue;
				}
				if(type == -1 || ev.type == type) {
					return ev;
				}
			}
			return null;
		}
		
		/// <summary>
		/// Searchs the touch identifier.
		/// </summary>
		/// <returns>
		/// The touch identifier.
		/// </returns>
		/// <param name='list'>
		/// List.
		/// </param>
		/// <param name='id'>
		/// Identifier.
		/// </param>
		private int searchTouchId(List<TouchPoint> list,int id) {
			
			for(int i=0;i<list.Count;i++) {
				TouchPoint point = list[i];
				if (point.id == id) {
					return i;
				}
			}
			return -1;
		}
		
		/// <summary>
		/// Adds the touch component.
		/// </summary>
		/// <returns>
		/// The touch component.
		/// </returns>
		/// <param name='id'>
		/// Identifier.
		/// </param>
		/// <param name='x'>
		/// X.
		/// </param>
		/// <param name='y'>
		/// Y.
		/// </param>
		/// <param name='width'>
		/// Width.
		/// </param>
		/// <param name='height'>
		/// Height.
		/// </param>
		/// <param name='value'>
		/// Value.
		/// </param>
		/// <param name='option'>
		/// Option.
		/// </param>
		public TouchComponent addTouchComponent(
				int id,int x,int y,int width,int height,int value,TouchOption option) {
			
			// タッチ登録中
			if(!registTouch) {
				return null;
			}
			
			TouchComponent tmp = null;
			
			for(int i=0;i<componentBuffer_.Count;i++) {
				if(componentBuffer_[i].lock_)
					continue;
				tmp = componentBuffer_[i];
				tmp.init();
				break;
			}
			
			if(tmp == null) {
				componentBuffer_.Add(tmp = new TouchComponent());
			}
			
			tmp.surface_ = this;
			tmp.id = id;
			tmp.x = x;
			tmp.y = y;
			tmp.width = width;
			tmp.height = height;
			tmp.value = value;
			tmp.option = option;
			tmp.lock_ = true;
			components_.Add(tmp);
			return tmp;
		}
		
		/// <summary>
		/// Clears the touch component.
		/// </summary>
		public void clearTouchComponent() {
			
			components_.Clear();
		}
		
		/// <summary>
		/// Creaates the touch point.
		/// </summary>
		/// <returns>
		/// The touch point.
		/// </returns>
		/// <param name='key'>
		/// Key.
		/// </param>
		/// <param name='x'>
		/// X.
		/// </param>
		/// <param name='y'>
		/// Y.
		/// </param>
		/// <param name='component'>
		/// Component.
		/// </param>
		protected TouchPoint createTouchPoint(long key,float x,float y,TouchComponent component) {
			
			TouchPoint tmp = null;
			
			for(int i=0;i<touchListBuffer_.Count;i++) {
			
				TouchPoint point = touchListBuffer_[i];
				if(startTouchList_.Contains(point) || lastTouchList_.Contains(point)) {
					continue;
				}
				tmp = point;
				break;
			}

			if(tmp == null) {
				touchListBuffer_.Add(tmp = new TouchPoint());
			}
			tmp.init(key,x,y,component);
			return tmp;
		}
		
		/// <summary>
		/// Dos the begin.
		/// </summary>
		public void doBegin() {

			if( UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android
				|| UnityEngine.Application.platform == UnityEngine.RuntimePlatform.IPhonePlayer
				|| UnityEngine.Application.platform == UnityEngine.RuntimePlatform.WindowsEditor
				|| UnityEngine.Application.platform == UnityEngine.RuntimePlatform.WindowsWebPlayer
				)
			{
				IApplication app = IApplication.getCurrentApp();
				
				int height = app.getHeight();

				// 2本指まで対応する。
				int touchCount = AppData.clampMax(UnityEngine.Input.touchCount,2);
				
	            int action = -1;
	            int[] ids = null;
	            float[] pos = null;
				if(touchCount > 0) {
					ids = new int[touchCount];
					pos = new float[touchCount * 2];
					if(touchCount == 1) {
						UnityEngine.Touch touch = UnityEngine.Input.GetTouch(0);
		                action = this.convertTouchPhaseToMotionEventAction(touch.phase);
						ids = new int[] {touch.fingerId};
						pos = new float[] {touch.position.x,height - touch.position.y};
					}
					else {
						action = MotionEvent.ACTION_DOWN;
						for(int i=0;i<touchCount;i++) {
							UnityEngine.Touch t = UnityEngine.Input.GetTouch(i);
							int pointerAction = this.convertTouchPhaseToMotionEventAction(t.phase);
							if(pointerAction == MotionEvent.ACTION_UP) {
								if(i == 0) {
									action |= 6;	// 6 ... MotionEvent.ACTION_POINTER_1_UP
								}
								else if(i == 1) {
									action |= 262;
								}
							}
							ids[i] = t.fingerId;
							pos[i * 2] = t.position.x;
							pos[i * 2 + 1] = height - t.position.y;
						}
					}
				}
				else {

					if(UnityEngine.Input.GetMouseButton(0) == true) {
						if(mouseState_ == 0) {
							action = MotionEvent.ACTION_DOWN;
							mouseState_ = 1;
						}
						else if(mouseState_ == 1) {
							action = MotionEvent.ACTION_MOVE;
						}
					}
					else {
						if(mouseState_ == 1) {
							action = MotionEvent.ACTION_UP;
							mouseState_ = 0;
						}
					}

					ids = new int[1];
					UnityEngine.Vector3 mp = UnityEngine.Input.mousePosition;
					pos = new float[]{mp.x,height - mp.y};
				}

				// モバイルかWindowsの場合はここでタッチイベント送信。
				if(action != -1) {
					onReceiveTouchEvent(new MotionEvent(action,ids,pos));
				}
			}
			
			this.lock_ = true;
			
			double scale = scaleRatio_ / 100.0f;
			
			touchEvents_.Clear();
			for(int i=0;i<touchEventBufferNum_.Length;i++) {
				touchEventBufferNum_[i] = 0;
			}
			
			// 画面外でタッチされたコンポーネントの登録を解除
			for(int j=0;j<2;j++) {
				
				List<TouchPoint> touchList = (j == 0)?startTouchList_:lastTouchList_;
				
				for(int i=touchList.Count-1;i>=0;i--) {
					
					bool isTouch = true;
					
					TouchPoint point = touchList[i];
					
					for(int k=0;k<components_.Count;k++) {
						if(point.key == components_[k].getKey()) {
							isTouch = false;
							break;
						}
					}
					
					if(!isTouch)
						continue;
					
					touchEvents_.Add(createTouchEvent(TouchEvent.TOUCH_OUT,point.component));
					
					touchList.RemoveAt(i);
				}
			}
			
			// ソート処理
			for(int i=0;i<components_.Count-1;i++) {
				for(int j=components_.Count-1;j>i;j--) {
					TouchComponent c1 = components_[j-1];
					TouchComponent c2 = components_[j];
					if(c1.getPriority() > c2.getPriority()) {
						components_[j] = c1;
						components_[j-1] = c2;
					}
				}
			}
			
			if(!last_.isEmpty()) {
				lastTouchX = (int)((last_.x - x_) / scale);
				lastTouchY = (int)((last_.y - y_) / scale);
			}
			

			if (taskBuffer_ == null) {
				taskBuffer_ = new List<TouchEvent>();
			}
			taskBuffer_.Clear();
		}
		
		/// <summary>
		/// Dos the end.
		/// </summary>
		public virtual void doEnd()
		{
			double scale = scaleRatio_ / 100.0;
			
			int count = touchEvents_.Count;
			
			if(!last_.isEmpty()) {
				int tx = (int)((last_.x - x_) / scale);
				int ty = (int)((last_.y - y_) / scale);
				
				for(int i=lastTouchList_.Count-1; i>=0; i--) {
					TouchPoint p = lastTouchList_[i];
					int pj = taskBuffer_.Count;
					for(int j=0;j<taskBuffer_.Count;j++) {
						TouchEvent e = taskBuffer_[j];
						if(e.component.getKey() != p.key) {
							continue;
						}
						if(e.isPositive()) {
							pj = -1;
						}
						else {
							pj = j+1;
						}
					}
					if(pj != -1) {
						TouchComponent c = getComponent(p.id, p.value);
						if(c == null)
							continue;
						taskBuffer_.Insert(pj,createTouchEvent(3,c));
						if(checkTouchKey(startTouchList_,c.getKey())) {
							taskBuffer_.Insert(pj+1,createTouchEvent(6,c));
						}
					}
				}
				
				lastTouchList_.Clear();
				
				for(int i=0;i<components_.Count;i++) {
					TouchComponent c = components_[i];
					bool isTouch = false;
					for(int j=taskBuffer_.Count-1;j>=0;j--) {
						TouchEvent e = taskBuffer_[j];
						if(e.component == c && e.isPositive()) {
							isTouch = true;
							break;
						}
					}
					if(isTouch) {
						lastTouchList_.Add(createTouchPoint(c.getKey(),tx,ty,c));
					}
				}
				
				for(int i=startTouchList_.Count-1;i>=0;i--) {
					TouchPoint sp = startTouchList_[i];
					bool isTouch = true;
					for(int j=0;j<lastTouchList_.Count;j++) {
						TouchPoint lp = lastTouchList_[j];
						if(sp.key == lp.key) {
							isTouch = false;
							break;
						}
					}
					if(isTouch) {
						startTouchList_.RemoveAt(i);
					}
				}

				pinchStart_ = false;
				
				for(int i=0;i<taskBuffer_.Count;i++) {
					touchEvents_.Add(taskBuffer_[i]);
				}

				//イベント処理
				
				touch_ = last_.action == MotionEvent.ACTION_DOWN || last_.action == MotionEvent.ACTION_MOVE;
				
				if(!touch_) {
					lastTouchList_.Clear();
					startTouchList_.Clear();
				}
			}
			
			for(int i=0;i<lastTouchList_.Count;i++) {
				int index = -1;
				for(int j=count;j<touchEvents_.Count;j++) {
					TouchEvent ev = touchEvents_[j];
					if(!ev.isPositive()) {
						continue;
					}
					index = j+1;
					break;
				}
				if(index == -1)
					index = touchEvents_.Count;
				touchEvents_.Insert(index,createTouchEvent(TouchEvent.TOUCH_MOVE_E,lastTouchList_[i].component));
			}				
			
			// 座標をイベントに適用しなおす。
			if(!last_.isEmpty()) {
				int tx = (int)((last_.x - x_) / scale);
				int ty = (int)((last_.y - y_) / scale);

				for(int i=0;i<touchEvents_.Count;i++) {
					TouchEvent e = touchEvents_[i];
					if(e.type == TouchEvent.TOUCH_OUT) {
						continue;
					}
					e.x = tx;
					e.y = ty;
				}
			}
			
			// 最終解析
			while(touchEvents_.Count > 0) {
				TouchEvent e = touchEvents_[0];
				touchEvents_.RemoveAt(0);
				onTouchEvent(e);
			}
			
			start_.clear();
			last_.clear();
			
			lock_ = false;
			
			// 待機時の遅延イベントを処理する。
			for(int i=0;i<delayNum_;i++) {
				onReceiveTouchEvent(delay_[i]);
			}
			delayNum_ = 0;
			
		}
		
		/// <summary>
		/// Dos the event from component.
		/// </summary>
		/// <returns>
		/// True ... イベント処理を続行して良い False ... イベント処理をやめる。
		/// </returns>
		/// <param name='c'>
		/// コンポーネント
		/// </param>
		public bool doEvent(TouchComponent c) {
			
			IApplication app = IApplication.getCurrentApp();
			double scale = scaleRatio_ / 100.0f;
			int tx = (int)((last_.x - x_) / scale);
			int ty = (int)((last_.y - y_) / scale);
			int sx = (int)((start_.x - x_) / scale);
			int sy = (int)((start_.y - y_) / scale);
			int action = last_.action;
			TouchOption opt = c.option;
			
			bool lastTouch = checkHitPointRect(tx,ty,c.x,c.y,c.width,c.height);
			
			if(!lastTouch)
				return false;
			
			bool startTouch = checkHitPointRect(sx,sy,c.x,c.y,c.width,c.height);
			
			bool lastRegist = checkTouchKey(lastTouchList_,c.getKey());
			int sti = searchTouchKey(startTouchList_,c.getKey());
			int lti = searchTouchKey(lastTouchList_,c.getKey());
			
			int taskOffset = taskBuffer_.Count;
			
			switch(action) {
				// 押下状態
			case MotionEvent.ACTION_DOWN:
				
				if(lastRegist) {
					// ドラッグ中の場合、すでにPUSH済み
				}
				else {
					taskBuffer_.Add(createTouchEvent(TouchEvent.PUSH_E,c));
					if(sti == -1) {
						taskBuffer_.Add(createTouchEvent(TouchEvent.PUSH_S,c));
						startTouchList_.Add(createTouchPoint(c.getKey(),tx,ty,c));
						sti = startTouchList_.Count - 1;
					}
				}
				break;
				// 離し状態
			case MotionEvent.ACTION_UP:
			case MotionEvent.ACTION_CANCEL:
				if(lastRegist) {
					if(sti != -1) {
						taskBuffer_.Add(createTouchEvent(TouchEvent.DRAG_S,c));
					}
					taskBuffer_.Add(createTouchEvent(TouchEvent.PUSH_C,c));
				}
				else {
					if(startTouch && start_.action == MotionEvent.ACTION_DOWN) {
						taskBuffer_.Add(createTouchEvent(TouchEvent.PUSH_S,c));
						taskBuffer_.Add(createTouchEvent(TouchEvent.DRAG_S,c));
						taskBuffer_.Add(createTouchEvent(TouchEvent.PUSH_C,c));
						taskBuffer_.Add(createTouchEvent(3,c));
						taskBuffer_.Add(createTouchEvent(6,c));
					}
					else {
						taskBuffer_.Add(createTouchEvent(TouchEvent.PUSH_E,c));
						taskBuffer_.Add(createTouchEvent(TouchEvent.PUSH_C,c));
						taskBuffer_.Add(createTouchEvent(3,c));
					}
					break;
				}
				break;
				//移動状態
			case MotionEvent.ACTION_MOVE:
				if(lastRegist) {
					
					// ドラッグ中
					if(sti != -1) {
						
						TouchPoint sp = startTouchList_[sti];
						
						int dragDx = 0;
						int dragDy = 0;
						if(opt != null) {
							if(opt.dragGridW > 0 || opt.dragGridH > 0) {
								float sx1 = tx - sp.dragBaseX;
								float sy1 = ty - sp.dragBaseY;
								if(opt.dragGridW > 0)
									dragDx = (int)(sx1 / (float)opt.dragGridW);
								if(opt.dragGridH > 0)
									dragDy = (int)(sy1 / (float)opt.dragGridH);
							}
						}
						
						if(dragDx != 0 || dragDy != 0) {
							TouchEvent ev = createTouchEvent(TouchEvent.DRAG_GRID,c);
							ev.dx = dragDx;
							ev.dy = dragDy;
							taskBuffer_.Add(ev);
							
							sp.dragBaseX += (dragDx * opt.dragGridW);
							sp.dragBaseY += (dragDy * opt.dragGridH);
						}
						else {
						
							// ドラッグ開始済み
							if(opt != null && opt.dragCell != null) {
								TouchEvent ev = createTouchEvent(TouchEvent.DRAG_MOVE_CELL,c);
								if(opt.dragCell[4] > 1) {
									ev.dx = (tx - opt.dragCell[0]) / (opt.dragCell[2] / opt.dragCell[4]);
								}
								if(opt.dragCell[5] > 1) {
									ev.dy = (ty - opt.dragCell[1]) / (opt.dragCell[3] / opt.dragCell[5]);
								}
							
								// 横固定
								if(7 < opt.dragCell.Length) {
									int fixPos = opt.dragCell[6];
									int fixHoge = opt.dragCell[7];
									if(fixPos < ev.dx && ev.dx < fixPos + fixHoge)
										ev.dx = fixPos;
									else if(fixPos + fixHoge <= ev.dx)
										ev.dx -= (fixHoge - 1);
									if(fixPos < ev.dy && ev.dy < fixPos + fixHoge)
										ev.dy = fixPos;
									else if(fixPos + fixHoge <= ev.dy) {
										ev.dy -= (fixHoge - 1);
									}
								}
							
								if(ev.dx >= opt.dragCell[4])
									ev.dx = opt.dragCell[4] - 1;
								if(ev.dx < 0)
									ev.dx = 0;
								if(ev.dy >= opt.dragCell[5])
									ev.dy = opt.dragCell[5] - 1;
								if(ev.dy < 0)
									ev.dy = 0;
								taskBuffer_.Add(ev);
							}
							else {
								TouchEvent ev = createTouchEvent(TouchEvent.DRAG_MOVE,c);
								ev.dx = (int)(tx - sp.x);
								ev.dy = (int)(ty - sp.y);
								taskBuffer_.Add(ev);
							}
						
						}
					}
					else {
						taskBuffer_.Add(createTouchEvent(TouchEvent.DRAG_OVER,c));
					}
					
				}
				else {
					taskBuffer_.Add(createTouchEvent(TouchEvent.PUSH_E,c));
					if(startTouch && start_.action == MotionEvent.ACTION_DOWN) {
						taskBuffer_.Add(createTouchEvent(TouchEvent.PUSH_S,c));
						
						TouchEvent ev = createTouchEvent(TouchEvent.DRAG_MOVE,c);
						ev.dx = tx - sx;
						ev.dy = ty - sy;
						taskBuffer_.Add(ev);
						if(sti != -1) {
							startTouchList_.RemoveAt(sti);
						}
						startTouchList_.Add(createTouchPoint(c.getKey(),tx,ty,c));
						sti = startTouchList_.Count - 1;
					}
				}
				break;
			}
			
			if(multiTouchEnable_ && pinchDistance_ / scale != 0) {
				
				int[][] ptBegin = pinchStartPoint_;
						
				// 二本指に触れているかどうか
				// タッチコンポーネントの範囲内に触れているかどうか
				if( checkHitPointRect( (int)( (ptBegin[0][0] - x_) / scale), (int)((ptBegin[0][1] - y_) / scale), c.x, c.y, c.width, c.height) && 
					checkHitPointRect( (int)( (ptBegin[1][0] - x_) / scale), (int)((ptBegin[1][1] - y_) / scale), c.x, c.y, c.width, c.height)) {

					int it = taskOffset;

					for(;it<taskBuffer_.Count;it++) {
						TouchEvent ev = taskBuffer_[it];
						if(!ev.isPositive()) {
							break;
						}
					}

					if(pinchStart_ == true) {
						TouchEvent tei = createTouchEvent(TouchEvent.PINCH_BEGIN, c);
						tei.pinch = 0;
						Array.Copy(pinchStartPoint_[0], 0, tei.pinchPointBegin_[0], 0, 2);
						Array.Copy(pinchStartPoint_[1], 0, tei.pinchPointBegin_[1], 0, 2);
						Array.Copy(pinchPointer_[0], 0, tei.pinchPointNow_[0], 0, 2);
						Array.Copy(pinchPointer_[1], 0, tei.pinchPointNow_[1], 0, 2);
						taskBuffer_.Insert(it++, tei);
					}
					
					TouchEvent te = createTouchEvent(TouchEvent.PINCH_MOVE, c);
					te.pinch = (int)(pinchDistance_ / scale);
					Array.Copy(pinchStartPoint_[0], 0, te.pinchPointBegin_[0], 0, 2);
					Array.Copy(pinchStartPoint_[1], 0, te.pinchPointBegin_[1], 0, 2);
					Array.Copy(pinchPointer_[0], 0, te.pinchPointNow_[0], 0, 2);
					Array.Copy(pinchPointer_[1], 0, te.pinchPointNow_[1], 0, 2);
					
					taskBuffer_.Insert(it++, te);
					
					pinchDistance_ = 0;
				}
				
			}

			
			if(c.check(TouchOption.FLAG_THROUGH)) {
				return false;
			}
			
			return true;
		}
		
		/// <summary>
		/// Begins the touch regist.
		/// </summary>
		/// <param name='g'>
		/// G.
		/// </param>
		public virtual void beginTouchRegist(mySystem.ui.Graphics g) {
			
			// 全コンポーネントをロック解除
			for(int i=0;i<componentBuffer_.Count;i++) {
				componentBuffer_[i].lock_ = false;
			}
			
			// コンポーネント
			for(int i=0;i<components_.Count;i++) {
				
				TouchComponent c = components_[i];
				c.lock_ = true;
				
				if(c.option != null)
					c.option.lock_ = true;
			}
			
			// 接触中のタッチリストコンポーネント
			for(int i=0;i<startTouchList_.Count;i++) {
				
				TouchComponent c = startTouchList_[i].component;
				
				if(c != null) {
					
					c.lock_ = true;
					
					if(c.option != null) {
						c.option.lock_ = true;
					}
					
				}
			}
			
			// 接触中のタッチリストコンポーネント
			for(int i=0;i<lastTouchList_.Count;i++) {
				TouchPoint p = lastTouchList_[i];
				TouchComponent c = p.component;
				
				if(c != null) {
					
					c.lock_ = true;
					
					if(c.option != null) {
						c.option.lock_ = true;
					}
					
				}
				
			}
			
			registTouch = true;
			
		}
		
		/// <summary>
		/// Ends the touch regist.
		/// </summary>
		/// <param name='g'>
		/// G.
		/// </param>
		public virtual void endTouchRegist(mySystem.ui.Graphics g) {
			registTouch = false;
		}
		
		/// <summary>
		/// Determines whether this instance is touch.
		/// </summary>
		/// <returns>
		/// <c>true</c> if this instance is touch; otherwise, <c>false</c>.
		/// </returns>
		public bool isTouch() {
			return touch_;
		}
		
		/// <summary>
		/// Gets the length of the component.
		/// </summary>
		/// <returns>
		/// The component length.
		/// </returns>
		public int getComponentLength() {
			return components_.Count;
		}
		
		/// <summary>
		/// Gets the component.
		/// </summary>
		/// <returns>
		/// The component.
		/// </returns>
		/// <param name='index'>
		/// Index.
		/// </param>
		public TouchComponent getComponent(int index) {
			return components_[index];
		}
		
		/// <summary>
		/// Gets the component.
		/// </summary>
		/// <returns>
		/// The component.
		/// </returns>
		/// <param name='id'>
		/// Identifier.
		/// </param>
		/// <param name='value'>
		/// Value.
		/// </param>
		public TouchComponent getComponent(int id,int value) {
			
			for(int i=0;i<components_.Count;i++) {
				TouchComponent com = components_[i];
				if(com.id == id && com.value == value) {
					return com;
				}
			}
			
			return null;
		}
		
		/// <summary>
		/// Gets the component identifier.
		/// </summary>
		/// <returns>
		/// The component identifier.
		/// </returns>
		/// <param name='id'>
		/// Identifier.
		/// </param>
		public TouchComponent getComponentId(int id) {
			
			for(int i=0;i<components_.Count;i++) {
				TouchComponent com = components_[i];
				if(com.id == id) {
					return com;
				}
			}
			
			return null;
		}

		/// <summary>
		/// Checks the touch.
		/// </summary>
		/// <returns>
		/// <c>true</c>, if touch was checked, <c>false</c> otherwise.
		/// </returns>
		/// <param name='id'>
		/// Identifier.
		/// </param>
		/// <param name='value'>
		/// Value.
		/// </param>
		public bool checkTouch(int id,int value) {
			return checkTouchKey(lastTouchList_,TouchComponent.getKey(id,value));
		}
		
		/// <summary>
		/// Checks the first touch.
		/// </summary>
		/// <returns>
		/// <c>true</c>, if first touch was checked, <c>false</c> otherwise.
		/// </returns>
		/// <param name='id'>
		/// Identifier.
		/// </param>
		/// <param name='value'>
		/// Value.
		/// </param>
		public bool checkFirstTouch(int id,int value) {
			return checkTouchKey(startTouchList_,TouchComponent.getKey(id,value));
		}
		
		/// <summary>
		/// Checks the first touch.
		/// </summary>
		/// <returns>
		/// <c>true</c>, if first touch was checked, <c>false</c> otherwise.
		/// </returns>
		/// <param name='id'>
		/// Identifier.
		/// </param>
		public bool checkFirstTouch(int id) {
			return checkTouchId(startTouchList_,id);
		}
		
		/// <summary>
		/// Searchs the touch key.
		/// </summary>
		/// <returns>
		/// The touch key.
		/// </returns>
		/// <param name='list'>
		/// List.
		/// </param>
		/// <param name='key'>
		/// Key.
		/// </param>
		private int searchTouchKey(List<TouchPoint> list,long key) {
			
			for(int i=0;i<list.Count;i++) {
				TouchPoint point = list[i];
				if (point.key == key) {
					return i;
				}
			}
			return -1;
		}
		
		/// <summary>
		/// Checks the touch key.
		/// </summary>
		/// <returns>
		/// <c>true</c>, if touch key was checked, <c>false</c> otherwise.
		/// </returns>
		/// <param name='list'>
		/// List.
		/// </param>
		/// <param name='key'>
		/// Key.
		/// </param>
		private bool checkTouchKey(List<TouchPoint> list,long key) {
			return searchTouchKey(list,key) != -1;
		}

		/// <summary>
		/// Creaates the touch event.
		/// </summary>
		/// <returns>
		/// The touch event.
		/// </returns>
		/// <param name='type'>
		/// Type.
		/// </param>
		protected TouchEvent createTouchEvent(int type) {
			return createTouchEvent(type,null);
		}
		
		/// <summary>
		/// Creaates the touch event.
		/// </summary>
		/// <returns>
		/// The touch event.
		/// </returns>
		/// <param name='type'>
		/// Type.
		/// </param>
		/// <param name='component'>
		/// Component.
		/// </param>
		protected TouchEvent createTouchEvent(int type,TouchComponent component) {
			int index = 0;
			if(type == TouchEvent.PINCH_BEGIN || type == TouchEvent.PINCH_MOVE) {
				index = 1;
			}
			if(touchEventBufferNum_[index] >= touchEventBuffer_[index].Count) {
				touchEventBuffer_[index].Add(new TouchEvent());
			}
			TouchEvent ev = touchEventBuffer_[index][touchEventBufferNum_[index]];
			++touchEventBufferNum_[index];
			if(index == 1 && ev.pinchPointBegin_ == null) {
				ev.pinchPointBegin_ = 
					new int[2][];
				ev.pinchPointNow_ = 
					new int[2][];
				for(int i=0;i < ev.pinchPointBegin_.Length;i++) {
					ev.pinchPointBegin_[i] = new int[2];
				}
				for(int i=0;i < ev.pinchPointNow_.Length;i++) {
					ev.pinchPointNow_[i] = new int[2];
				}
			}
			ev.init();
			ev.type = type;
			ev.component = component;
			return ev;
		}
		
		/// <summary>
		/// Sets the scale ratio.
		/// </summary>
		/// <param name='scale'>
		/// Scale.
		/// </param>
		public void setScaleRatio(int scale) {
			
			scaleRatio_ = scale;
			
		}
		
		/// <summary>
		/// Gets the scale ratio.
		/// </summary>
		/// <returns>
		/// The scale ratio.
		/// </returns>
		public int getScaleRatio() {
			return scaleRatio_;
		}
		
		/// <summary>
		/// Sets the x.
		/// </summary>
		/// <param name='x'>
		/// X.
		/// </param>
		public void setX(int x) {
			x_ = x;
		}
		
		/// <summary>
		/// Gets the x.
		/// </summary>
		/// <returns>
		/// The x.
		/// </returns>
		public int getX() {
			return x_;
		}
		
		/// <summary>
		/// Sets the y.
		/// </summary>
		/// <param name='y'>
		/// Y.
		/// </param>
		public void setY(int y) {
			y_ = y;
		}
		
		/// <summary>
		/// Gets the y.
		/// </summary>
		/// <returns>
		/// The y.
		/// </returns>
		public int getY() {
			return y_;
		}
		
		/// <summary>
		/// Sets the width.
		/// </summary>
		/// <param name='width'>
		/// Width.
		/// </param>
		public void setWidth(int width) {
			width_ = width;
		}
		
		/// <summary>
		/// Gets the width.
		/// </summary>
		/// <returns>
		/// The width.
		/// </returns>
		public int getWidth() {
			return width_;
		}
		
		/// <summary>
		/// Sets the height.
		/// </summary>
		/// <param name='height'>
		/// Height.
		/// </param>
		public void setHeight(int height) {
			height_ = height;
		}
		
		/// <summary>
		/// Gets the height.
		/// </summary>
		/// <returns>
		/// The height.
		/// </returns>
		public int getHeight() {
			return height_;
		}
		
		/// <summary>
		/// Sets the location.
		/// </summary>
		/// <param name='x'>
		/// X.
		/// </param>
		/// <param name='y'>
		/// Y.
		/// </param>
		public void setLocation(int x,int y) {
			
			x_ = x;
			y_ = y;
		}
		
		/// <summary>
		/// Sets the size.
		/// </summary>
		/// <param name='width'>
		/// Width.
		/// </param>
		/// <param name='height'>
		/// Height.
		/// </param>
		public void setSize(int width,int height) {
			
			width_ = width;
			height_ = height;
		}
		
		/// <summary>
		/// Checks the hit point rect.
		/// </summary>
		/// <returns>
		/// <c>true</c>, if hit point rect was checked, <c>false</c> otherwise.
		/// </returns>
		/// <param name='x'>
		/// X.
		/// </param>
		/// <param name='y'>
		/// Y.
		/// </param>
		/// <param name='rcx'>
		/// Rcx.
		/// </param>
		/// <param name='rcy'>
		/// Rcy.
		/// </param>
		/// <param name='rcw'>
		/// Rcw.
		/// </param>
		/// <param name='rch'>
		/// Rch.
		/// </param>
		protected bool checkHitPointRect(int x,int y,int rcx,int rcy,int rcw,int rch) {
			
			return rcx <= x && x < rcx+rcw && rcy <= y && y < rcy+rch;
		}

		
		/// <summary>
		/// Rapper Convert the touch phase to motion event action.
		/// </summary>
		/// <returns>
		/// The touch phase to motion event action.
		/// </returns>
		/// <param name='phase'>
		/// Phase.
		/// </param>
		protected int convertTouchPhaseToMotionEventAction(UnityEngine.TouchPhase phase) {
			switch(phase) {
			case UnityEngine.TouchPhase.Began:
				return MotionEvent.ACTION_DOWN;
			case UnityEngine.TouchPhase.Moved:
				return MotionEvent.ACTION_MOVE;
			case UnityEngine.TouchPhase.Ended:
				return MotionEvent.ACTION_UP;
			case UnityEngine.TouchPhase.Canceled:
				return MotionEvent.ACTION_CANCEL;
			default:
				break;
			}
			return -1;
		}

		public void onReceiveTouchEvent(MotionEvent ev)
		{

			// 間接化する
			onReceiveTouchEvent_tmp.copy(this, ev);

			this.onReceiveTouchEvent(onReceiveTouchEvent_tmp);

		}

		public void onReceiveTouchEvent(MotionEventRecord ev)
		{
			if(lock_) {
				MotionEventRecord re = null;
				if(delayNum_ >= delay_.Length) {
					MotionEventRecord[] tmp = new MotionEventRecord[delay_.Length+1];
					Array.Copy(delay_,0,tmp,0,delay_.Length);
					tmp[tmp.Length-1] = new MotionEventRecord();
					delay_ = tmp;
				}
				re = delay_[delayNum_];
				re.copy(this, ev);
				++delayNum_;
				return;
			}
			
			if(start_.isEmpty()) {
				start_.copy(this, ev);
			}
			last_.copy(this, ev);
			
			if(multiTouchEnable_) {
				
				int action = ev.getAction();
				
				if(action == MotionEvent.ACTION_CANCEL) {
					
					// キャンセル時はタッチ解除
					pinchPointer_[0][2] = pinchPointer_[1][2] = -1;
					pinchDistance_ = 0;
					
				}
				else {
					
					// 前回の距離を保持しておく。
					int befd = -1;
					if(pinchPointer_[0][2] != -1 && pinchPointer_[1][2] != -1) {
						int dx2 = pinchPointer_[1][0] - pinchPointer_[0][0];
						int dy2 = pinchPointer_[1][1] - pinchPointer_[0][1];
						befd = (int)Math.Sqrt(dx2 * dx2 + dy2 * dy2);
					}
					
					pinchPointer_[0][2] = 
						pinchPointer_[1][2] = -1;
					int pointerCount = ev.getPointerCount();
					for(int i = 0;i < pointerCount;i++) {
						int pid = ev.getPointerId(i);
						if(pid >= 2)
							continue;
						if(pid == 0 && (action & 6) == 6) {
							continue;
						}
						if(pid == 1 && (action & 262) == 262) {
							continue;
						}
						pinchPointer_[i][0] = (int)(ev.getX(i));
						pinchPointer_[i][1] = (int)(ev.getY(i)) + touchOffset_;
						pinchPointer_[i][2] = pid;
					}
					
					int currd = -1;
					if(pinchPointer_[0][2] != -1 && pinchPointer_[1][2] != -1) {
						int dx2 = pinchPointer_[1][0] - pinchPointer_[0][0];
						int dy2 = pinchPointer_[1][1] - pinchPointer_[0][1];
						currd = (int)Math.Sqrt(dx2 * dx2 + dy2 * dy2);
					}
					
					// 新しく2本指でタッチされた場合
					if(befd == -1 && currd != -1) {
						pinchStartPoint_[0][0] = pinchPointer_[0][0];
						pinchStartPoint_[0][1] = pinchPointer_[0][1];
						pinchStartPoint_[1][0] = pinchPointer_[1][0];
						pinchStartPoint_[1][1] = pinchPointer_[1][1];
						pinchStart_ = true;
					}
					
					// どちらかが-1なら0、それ以外なら距離を足し込む
					if(befd == -1 || currd == -1) {
						pinchDistance_ = 0;
						
					}
					else {
						pinchDistance_ += (currd - befd);
					}
					
				}
				
			}

		}
		
		/// <summary>
		/// Raises the key down event.
		/// </summary>
		/// <param name='key'>
		/// Key.
		/// </param>
		public virtual void onKeyDown(int key) {
		}
		
		/// <summary>
		/// Raises the key up event.
		/// </summary>
		/// <param name='key'>
		/// Key.
		/// </param>
		public virtual void onKeyUp(int key) {
		}
		
		/// <summary>
		/// Touch point.
		/// </summary>
		protected class TouchPoint
		{
			
			public long key;
			public int id;
			public int value;
			public float x;
			public float y;
			public float dragBaseX;
			public float dragBaseY;
			public TouchComponent component;
			
			/// <summary>
			/// Initializes a new instance of the <see cref="SurfaceBase.TouchPoint"/> class.
			/// </summary>
			public TouchPoint()
			{
				
			}
			
			/// <summary>
			/// Init the specified key, x, y and component.
			/// </summary>
			/// <param name='key'>
			/// Key.
			/// </param>
			/// <param name='x'>
			/// X.
			/// </param>
			/// <param name='y'>
			/// Y.
			/// </param>
			/// <param name='component'>
			/// Component.
			/// </param>
			public void init(long key,float x,float y,TouchComponent component)
			{

				int[] spl = BitUtil.split(key);
				
				this.key = key;
				this.x = x;
				this.y = y;
				this.id = spl[0];
				this.value = spl[1];
				this.dragBaseX = x;
				this.dragBaseY = y;
				this.component = component;
				
			}
			
		}

		public class MotionEvent
		{

			public const int ACTION_DOWN = 0;
			public const int ACTION_UP = 1;
			public const int ACTION_MOVE = 2;
			public const int ACTION_CANCEL = 3;
			public const int ACTION_OUTSIDE = 4;
			public const int ACTION_POINTER_1_UP = 6;
			public const int ACTION_POINTER_2_UP = 262;

			public int action;
			public int[] pointerIds;
			public float[] pointerPos;

			public MotionEvent(int action,int[] pointerIds,float[] pointerPos) {
				this.action = action;
				this.pointerIds = pointerIds;
				this.pointerPos = pointerPos;
			}

			public int getAction() {
				return action;
			}

			public float getX() {
				return pointerPos[0];
			}

			public float getY() {
				return pointerPos[1];
			}

			public float getX(int index) {
				return pointerPos[index * 2];
			}

			public float getY(int index) {
				return pointerPos[index * 2 + 1];
			}

			public int getPointerCount() {
				return pointerIds.Length;
			}

			public int getPointerId(int index) {
				return pointerIds[index];
			}

		}

		/// <summary>
		/// Motion event record.
		/// </summary>
		public class MotionEventRecord
		{
			
			/// <summary>
			/// The action.
			/// </summary>
			public int action;
			
			/// <summary>
			/// The x.
			/// </summary>
			public float x;
			
			/// <summary>
			/// The y.
			/// </summary>
			public float y;
			
			/// <summary>
			/// The pointer count.
			/// </summary>
			public int pointerCount;
			
			/// <summary>
			/// The pointer identifiers.
			/// </summary>
			public int[] pointerIds;

			/// <summary>
			/// The pointer position.
			/// </summary>
			public float[] pointerPos;

			private static MultiTouch multiTouch_;
			
			/// <summary>
			/// Initializes a new instance of the <see cref="SurfaceBase.MotionEventRecord"/> class.
			/// </summary>
			public MotionEventRecord()
			{
				clear();
			}
			
			/// <summary>
			/// Determines whether this instance is empty.
			/// </summary>
			/// <returns>
			/// <c>true</c> if this instance is empty; otherwise, <c>false</c>.
			/// </returns>
			public bool isEmpty()
			{
				return action == -1;
			}
			
			/// <summary>
			/// Clear this instance.
			/// </summary>
			public void clear()
			{
				
				action = -1;
			}
			
			/// <summary>
			/// Copy the specified surface and ev.
			/// </summary>
			/// <param name='surface'>
			/// Surface.
			/// </param>
			/// <param name='ev'>
			/// Ev.
			/// </param>
			public void copy(SurfaceBase surface, MotionEvent ev)
			{
				
				this.action = ev.getAction();
				this.x = ev.getX();
				this.y = ev.getY() + surface.touchOffset_;
				
				if(multiTouch_ == null) {
					multiTouch_ = new MultiTouch();
				}
				multiTouch_.set(ev);
				
				this.pointerCount = multiTouch_.getPointerCount();
				
				if(this.pointerIds == null 
					||  this.pointerIds.Length != this.pointerCount) {
						this.pointerIds = new int[pointerCount];
						this.pointerPos = new float[pointerCount * 2];
				}
				
				for(int i=0;i<pointerCount;i++) {
					this.pointerIds[i] = multiTouch_.getPointerId(i);
					this.pointerPos[i * 2] = multiTouch_.getX(i);
					this.pointerPos[i * 2 + 1] = multiTouch_.getY(i);
				}
				
			}

			/// <summary>
			/// Copy the specified surface and ev.
			/// </summary>
			/// <param name='surface'>
			/// Surface.
			/// </param>
			/// <param name='ev'>
			/// Ev.
			/// </param>
			public void copy(SurfaceBase surface, MotionEventRecord ev)
			{
				this.action = ev.action;
				this.x = ev.x;
				this.y = ev.y;

				// 以下ローカル
				this.pointerCount = ev.pointerCount;
				
				if(this.pointerIds == null 
					||  this.pointerIds.Length != ev.pointerIds.Length) {
					this.pointerIds = new int[ev.pointerIds.Length];
				}
				Array.Copy(ev.pointerIds, 0, this.pointerIds, 0, this.pointerIds.Length);

				if(this.pointerPos == null 
					||  this.pointerPos.Length != ev.pointerPos.Length) {
					this.pointerPos = new float[ev.pointerPos.Length];
				}
				Array.Copy(ev.pointerPos, 0, this.pointerPos, 0, this.pointerPos.Length);
				
			}

			/// <summary>
			/// Gets the action.
			/// </summary>
			/// <returns>
			/// The action.
			/// </returns>
			public int getAction()
			{
				return action;
			}
			
			/// <summary>
			/// Gets the x.
			/// </summary>
			/// <returns>
			/// The x.
			/// </returns>
			public float getX()
			{
				return x;
			}
			
			/// <summary>
			/// Gets the y.
			/// </summary>
			/// <returns>
			/// The y.
			/// </returns>
			public float getY()
			{
				return y;
			}
			
			/// <summary>
			/// Gets the pointer count.
			/// </summary>
			/// <returns>
			/// The pointer count.
			/// </returns>
			public int getPointerCount()
			{
				return pointerCount;
			}
			
			/// <summary>
			/// Gets the pointer identifier.
			/// </summary>
			/// <returns>
			/// The pointer identifier.
			/// </returns>
			/// <param name='pointerIndex'>
			/// Pointer index.
			/// </param>
			public int getPointerId(int pointerIndex)
			{
				return pointerIds[pointerIndex];
			}
			
			/// <summary>
			/// Gets the x.
			/// </summary>
			/// <returns>
			/// The x.
			/// </returns>
			/// <param name='index'>
			/// Index.
			/// </param>
			public float getX(int index) {
				return pointerPos[index * 2];
			}
			
			/// <summary>
			/// Gets the y.
			/// </summary>
			/// <returns>
			/// The y.
			/// </returns>
			/// <param name='index'>
			/// Index.
			/// </param>
			public float getY(int index) {
				return pointerPos[index * 2 + 1];
			}
			
			/// <summary>
			/// Multi touch.
			/// </summary>
			private class MultiTouch {
				
				/// <summary>
				/// The event_.
				/// </summary>
				private MotionEvent event_;
				
				/// <summary>
				/// Initializes a new instance of the <see cref="SurfaceBase.MotionEventRecord.MultiTouch"/> class.
				/// </summary>
				public MultiTouch() {
					
				}
				
				/// <summary>
				/// Set the specified ev.
				/// </summary>
				/// <param name='ev'>
				/// Ev.
				/// </param>
				public void set(MotionEvent ev) {
					event_ = ev;
				}
				
				/// <summary>
				/// Gets the pointer count.
				/// </summary>
				/// <returns>
				/// The pointer count.
				/// </returns>
				public int getPointerCount() {
					return event_.getPointerCount();
				}
				
				/// <summary>
				/// Gets the pointer identifier.
				/// </summary>
				/// <returns>
				/// The pointer identifier.
				/// </returns>
				/// <param name='index'>
				/// Index.
				/// </param>
				public int getPointerId(int index) {
					return event_.getPointerId(index);
				}
				
				/// <summary>
				/// Gets the x.
				/// </summary>
				/// <returns>
				/// The x.
				/// </returns>
				/// <param name='index'>
				/// Index.
				/// </param>
				public float getX(int index) {
					try {
						return event_.getX(index);
					}
					catch(Exception) {
					}
					return 0;
				}
				
				/// <summary>
				/// Gets the y.
				/// </summary>
				/// <returns>
				/// The y.
				/// </returns>
				/// <param name='index'>
				/// Index.
				/// </param>
				public float getY(int index) {
					try {
						return event_.getY(index);
					}
					catch(Exception) {
					}
					return 0;
				}
			}
		}
	}
}
