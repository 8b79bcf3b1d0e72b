// Stand-in of the Android platform: android.view.MotionEvent, KeyEvent, ScaleGestureDetector, GestureDetector.
using System;
using Android.Content;

namespace Android.Views
{
	[Flags]
	public enum MotionEventActions
	{
		Down = 0, Up = 1, Move = 2, Cancel = 3, Outside = 4, PointerDown = 5, PointerUp = 6, HoverMove = 7, Scroll = 8, HoverEnter = 9, HoverExit = 10,
		Mask = 255, PointerIndexMask = 65280, PointerIndexShift = 8, PointerIdMask = 65280, PointerIdShift = 8,
		Pointer1Down = 5, Pointer2Down = 261, Pointer3Down = 517, Pointer1Up = 6, Pointer2Up = 262, Pointer3Up = 518,
	}

	[Flags]
	public enum MetaKeyStates
	{
		None = 0, ShiftOn = 1, AltOn = 2, SymOn = 4, FunctionOn = 8, AltLeftOn = 16, AltRightOn = 32, ShiftLeftOn = 64, ShiftRightOn = 128,
		CtrlOn = 4096, CtrlLeftOn = 8192, CtrlRightOn = 16384, MetaOn = 65536, CapsLockOn = 1048576, NumLockOn = 2097152,
		ShiftMask = 193, AltMask = 50, CtrlMask = 28672, MetaMask = 458752,
	}

	public abstract class InputEvent : Java.Lang.Object
	{
		public abstract long EventTime { get; }
	}

	public sealed class MotionEvent : InputEvent
	{
		float[] xs, ys;
		int[] ids;
		long downTime, eventTime;
		float offX, offY;

		MotionEvent() { }

		public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, MetaKeyStates metaState)
		{
			return new MotionEvent { downTime = downTime, eventTime = eventTime, Action = action, xs = new[] { x }, ys = new[] { y }, ids = new[] { 0 }, MetaState = metaState };
		}
		public static MotionEvent Obtain(long downTime, long eventTime, int action, float x, float y, int metaState)
		{
			return Obtain(downTime, eventTime, (MotionEventActions)action, x, y, (MetaKeyStates)metaState);
		}
		public static MotionEvent Obtain(MotionEvent other)
		{
			return new MotionEvent { downTime = other.downTime, eventTime = other.eventTime, Action = other.Action, xs = (float[])other.xs.Clone(), ys = (float[])other.ys.Clone(), ids = (int[])other.ids.Clone(), MetaState = other.MetaState, offX = other.offX, offY = other.offY };
		}
		/// <summary>Host helper: an event with several pointers (ids 0..n-1) at screen positions xs/ys, e.g. a pinch.
		/// For PointerDown/PointerUp pass the acting pointer's index in the action (e.g. MotionEventActions.Pointer2Down).</summary>
		public static MotionEvent ObtainMulti(MotionEventActions action, float[] xs, float[] ys, long downTime = 0, long eventTime = 0)
		{
			var ids = new int[xs.Length];
			for (int i = 0; i < ids.Length; i++) ids[i] = i;
			return new MotionEvent { downTime = downTime, eventTime = eventTime, Action = action, xs = (float[])xs.Clone(), ys = (float[])ys.Clone(), ids = ids };
		}

		public MotionEventActions Action { get; set; }
		public MotionEventActions ActionMasked { get { return Action & MotionEventActions.Mask; } }
		public int ActionIndex { get { return ((int)Action & (int)MotionEventActions.PointerIndexMask) >> 8; } }
		public MetaKeyStates MetaState { get; private set; }
		public long DownTime { get { return downTime; } }
		public override long EventTime { get { return eventTime; } }
		public int PointerCount { get { return xs.Length; } }
		public int GetPointerId(int pointerIndex) { return ids[pointerIndex]; }
		public int FindPointerIndex(int pointerId) { return Array.IndexOf(ids, pointerId); }
		public float GetX() { return xs[0]; }
		public float GetY() { return ys[0]; }
		public float GetX(int pointerIndex) { return xs[pointerIndex]; }
		public float GetY(int pointerIndex) { return ys[pointerIndex]; }
		public float X { get { return xs[0]; } }
		public float Y { get { return ys[0]; } }
		public float RawX { get { return xs[0] - offX; } }
		public float RawY { get { return ys[0] - offY; } }
		public float GetRawX(int pointerIndex) { return xs[pointerIndex] - offX; }
		public float GetRawY(int pointerIndex) { return ys[pointerIndex] - offY; }
		/// <summary>
		/// Fixed at 1 in this stub, where Android reports each pointer's measured pressure and
		/// size.
		/// </summary>
		public float Pressure { get { return 1f; } }
		public float GetPressure(int pointerIndex) { return 1f; }
		public float Size { get { return 1f; } }
		/// <summary>
		/// Always 0 here because this stub batches no historical samples, while Android can pack
		/// earlier Move samples into one event.
		/// </summary>
		public int HistorySize { get { return 0; } }
		public int EdgeFlags { get; set; }
		/// <summary>
		/// Always Finger in this stub; Android reports the real tool, such as a stylus or mouse.
		/// </summary>
		public MotionEventToolType GetToolType(int pointerIndex) { return MotionEventToolType.Finger; }

		public void OffsetLocation(float deltaX, float deltaY)
		{
			for (int i = 0; i < xs.Length; i++) { xs[i] += deltaX; ys[i] += deltaY; }
			offX += deltaX; offY += deltaY;
		}
		public void SetLocation(float x, float y) { OffsetLocation(x - xs[0], y - ys[0]); }
		/// <summary>
		/// Does nothing here, unlike Android, which returns the event to a pool so it must not be
		/// used afterwards.
		/// </summary>
		public void Recycle() { }

		/// <summary>Copy moved by (dx, dy), then un-scaled by (sx, sy) about the pivot: parent to child coordinates.</summary>
		internal MotionEvent Transformed(float dx, float dy, float sx, float sy, float px, float py)
		{
			var e = Obtain(this);
			for (int i = 0; i < xs.Length; i++)
			{
				float x = xs[i] + dx, y = ys[i] + dy;
				if (sx != 1f && sx != 0f) x = (x - px) / sx + px;
				if (sy != 1f && sy != 0f) y = (y - py) / sy + py;
				e.xs[i] = x; e.ys[i] = y;
			}
			e.offX = offX + (e.xs[0] - xs[0]);
			e.offY = offY + (e.ys[0] - ys[0]);
			return e;
		}

		public override string ToString() { return "MotionEvent { action=" + Action + ", x=" + xs[0] + ", y=" + ys[0] + ", pointers=" + xs.Length + " }"; }
	}

	public enum MotionEventToolType { Unknown = 0, Finger = 1, Stylus = 2, Mouse = 3, Eraser = 4 }

	public enum KeyEventActions { Down = 0, Up = 1, Multiple = 2 }

	public enum Keycode
	{
		Unknown = 0, SoftLeft = 1, SoftRight = 2, Home = 3, Back = 4, Call = 5, Endcall = 6,
		Num0 = 7, Num1 = 8, Num2 = 9, Num3 = 10, Num4 = 11, Num5 = 12, Num6 = 13, Num7 = 14, Num8 = 15, Num9 = 16,
		DpadUp = 19, DpadDown = 20, DpadLeft = 21, DpadRight = 22, DpadCenter = 23, VolumeUp = 24, VolumeDown = 25, Power = 26, Camera = 27,
		A = 29, Z = 54, Comma = 55, Period = 56, Tab = 61, Space = 62, Enter = 66, Del = 67, Menu = 82, Search = 84, Escape = 111, ForwardDel = 112,
	}

	public class KeyEvent : InputEvent
	{
		public KeyEvent(KeyEventActions action, Keycode code) { Action = action; KeyCode = code; }
		public KeyEvent(long downTime, long eventTime, KeyEventActions action, Keycode code, int repeat) : this(action, code) { DownTime = downTime; eventTime_ = eventTime; RepeatCount = repeat; }
		long eventTime_;
		public KeyEventActions Action { get; private set; }
		public Keycode KeyCode { get; private set; }
		public int RepeatCount { get; private set; }
		public long DownTime { get; private set; }
		public override long EventTime { get { return eventTime_; } }
		/// <summary>
		/// Fixed values in this stub; Android derives meta state, long press and cancel from the
		/// event's own state and flags.
		/// </summary>
		public MetaKeyStates MetaState { get { return MetaKeyStates.None; } }
		public bool IsLongPress { get { return false; } }
		public bool IsCanceled { get { return false; } }
	}

	public class ScaleGestureDetector : Java.Lang.Object
	{
		public interface IOnScaleGestureListener
		{
			bool OnScale(ScaleGestureDetector detector);
			bool OnScaleBegin(ScaleGestureDetector detector);
			void OnScaleEnd(ScaleGestureDetector detector);
		}
		public class SimpleOnScaleGestureListener : Java.Lang.Object, IOnScaleGestureListener
		{
			public virtual bool OnScale(ScaleGestureDetector detector) { return false; }
			public virtual bool OnScaleBegin(ScaleGestureDetector detector) { return true; }
			public virtual void OnScaleEnd(ScaleGestureDetector detector) { }
		}

		readonly IOnScaleGestureListener listener;
		public ScaleGestureDetector(Context context, IOnScaleGestureListener listener) { this.listener = listener; }

		public bool IsInProgress { get; private set; }
		public float FocusX { get; private set; }
		public float FocusY { get; private set; }
		public float CurrentSpan { get; private set; }
		public float PreviousSpan { get; private set; }
		public float ScaleFactor { get { return PreviousSpan > 0 ? CurrentSpan / PreviousSpan : 1f; } }
		public long EventTime { get; private set; }
		public bool QuickScaleEnabled { get; set; }

		/// <summary>
		/// Begins at any span above zero and ignores QuickScaleEnabled, while Android waits for a
		/// minimum span and slop taken from the context's configuration and supports
		/// double-tap-drag scaling.
		/// </summary>
		public virtual bool OnTouchEvent(MotionEvent e)
		{
			var a = e.ActionMasked;
			EventTime = e.EventTime;
			bool ending = a == MotionEventActions.Up || a == MotionEventActions.Cancel || a == MotionEventActions.PointerUp;
			int skip = a == MotionEventActions.PointerUp ? e.ActionIndex : -1;
			int n = 0; float sx = 0, sy = 0;
			for (int i = 0; i < e.PointerCount; i++) if (i != skip) { sx += e.GetX(i); sy += e.GetY(i); n++; }
			if (n == 0) { if (IsInProgress) { listener.OnScaleEnd(this); IsInProgress = false; } return true; }
			float fx = sx / n, fy = sy / n, dev = 0;
			for (int i = 0; i < e.PointerCount; i++) if (i != skip) dev += (float)Math.Sqrt(Math.Pow(e.GetX(i) - fx, 2) + Math.Pow(e.GetY(i) - fy, 2));
			float span = 2 * dev / n;
			FocusX = fx; FocusY = fy;
			if (a == MotionEventActions.Down || a == MotionEventActions.PointerDown || ending)
			{
				if (IsInProgress) { listener.OnScaleEnd(this); IsInProgress = false; }
				PreviousSpan = CurrentSpan = span;
				if (!ending && n >= 2 && span > 0) IsInProgress = listener.OnScaleBegin(this);
				return true;
			}
			if (a == MotionEventActions.Move)
			{
				CurrentSpan = span;
				if (!IsInProgress && n >= 2 && span > 0) { PreviousSpan = span; IsInProgress = listener.OnScaleBegin(this); }
				else if (IsInProgress && listener.OnScale(this)) PreviousSpan = CurrentSpan;
			}
			return true;
		}
	}

	public class GestureDetector : Java.Lang.Object
	{
		public interface IOnGestureListener
		{
			bool OnDown(MotionEvent e);
			bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY);
			void OnLongPress(MotionEvent e);
			bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY);
			void OnShowPress(MotionEvent e);
			bool OnSingleTapUp(MotionEvent e);
		}
		public interface IOnDoubleTapListener
		{
			bool OnDoubleTap(MotionEvent e);
			bool OnDoubleTapEvent(MotionEvent e);
			bool OnSingleTapConfirmed(MotionEvent e);
		}
		public class SimpleOnGestureListener : Java.Lang.Object, IOnGestureListener, IOnDoubleTapListener
		{
			public virtual bool OnDown(MotionEvent e) { return false; }
			public virtual bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY) { return false; }
			public virtual void OnLongPress(MotionEvent e) { }
			public virtual bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY) { return false; }
			public virtual void OnShowPress(MotionEvent e) { }
			public virtual bool OnSingleTapUp(MotionEvent e) { return false; }
			public virtual bool OnDoubleTap(MotionEvent e) { return false; }
			public virtual bool OnDoubleTapEvent(MotionEvent e) { return false; }
			public virtual bool OnSingleTapConfirmed(MotionEvent e) { return false; }
		}

		readonly IOnGestureListener listener;
		MotionEvent down;
		float lastX, lastY;
		bool moved;
		public GestureDetector(Context context, IOnGestureListener listener) { this.listener = listener; }
		public GestureDetector(IOnGestureListener listener) { this.listener = listener; }
		public bool IsLongpressEnabled { get; set; } = true;

		public bool OnTouchEvent(MotionEvent e)
		{
			switch (e.ActionMasked)
			{
				case MotionEventActions.Down:
					down = MotionEvent.Obtain(e); lastX = e.GetX(); lastY = e.GetY(); moved = false;
					return listener.OnDown(e);
				case MotionEventActions.Move:
					if (down == null) return false;
					float dx = lastX - e.GetX(), dy = lastY - e.GetY();
					// A fixed 16-pixel slop here; Android takes the touch slop from the context's
					// ViewConfiguration, scaled by density.
					if (!moved && Math.Abs(e.GetX() - down.GetX()) < 16 && Math.Abs(e.GetY() - down.GetY()) < 16) return false;
					moved = true; lastX = e.GetX(); lastY = e.GetY();
					return listener.OnScroll(down, e, dx, dy);
				case MotionEventActions.Up:
					if (down == null) return false;
					bool r = false;
					if (!moved)
					{
						// Long press is decided only at Up from the held time here, and
						// OnShowPress, OnFling and OnDoubleTap are never called; Android fires
						// OnLongPress on a timer while the finger is still down and confirms a
						// single tap only after the double-tap timeout.
						if (IsLongpressEnabled && e.EventTime - down.EventTime >= View.LongPressTimeout) listener.OnLongPress(down);
						else
						{
							r = listener.OnSingleTapUp(e);
							if (listener is IOnDoubleTapListener d) r |= d.OnSingleTapConfirmed(e);
						}
					}
					down = null;
					return r;
			}
			return false;
		}
	}
}
