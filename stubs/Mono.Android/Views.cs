// Stand-in for Android.Views, Android.Widget and Android.Graphics of Mono.Android: a tree of plain
// views (attached once their activity is resumed); Post runs the action at once.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Android.Content;

namespace Android.Views
{
	public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

	public enum LayerType { None, Software, Hardware }

	public enum OverScrollMode { Always, IfContentScrolls, Never }

	public interface IViewParent { }

	public interface IMenuItem
	{
		int ItemId { get; }
	}

	public class View : Java.Lang.Object
	{
		public View(Context context) => Context = context;

		public Context Context { get; }
		public int Id { get; set; }
		public virtual ViewStates Visibility { get; set; }
		public IViewParent Parent { get; internal set; }
		/// <summary>
		/// Every view reports 1080 by 1920 at all times, while an Android view reports its laid-out
		/// size, which is 0 before its first layout.
		/// </summary>
		public int Width => 1080;
		public int Height => 1920;
		public bool IsAttachedToWindow { get; private set; }
		public OverScrollMode OverScrollMode { get; set; }
		public ViewTreeObserver ViewTreeObserver { get; } = new ViewTreeObserver();

		internal virtual void Attach() => IsAttachedToWindow = true;

		public bool Post(Action action)
		{
			action();
			return true;
		}

		public virtual View FindViewById(int id) => Id == id ? this : null;

		public void SetScrollContainer(bool isScrollContainer) { }

		public void SetLayerType(LayerType layerType, Graphics.Paint paint) { }

		public void GetWindowVisibleDisplayFrame(Graphics.Rect outRect) => outRect.Set(0, 0, Width, Height);
	}

	public class ViewGroup : View, IViewParent
	{
		readonly List<View> children = new List<View>();

		public ViewGroup(Context context) : base(context) { }

		public IReadOnlyList<View> Children => children;

		public void AddView(View child)
		{
			children.Add(child);
			child.Parent = this;
			if (IsAttachedToWindow) child.Attach();
		}

		/// <summary>
		/// The removed view keeps IsAttachedToWindow true, unlike Android, which detaches a view
		/// taken out of an attached parent.
		/// </summary>
		public void RemoveView(View view)
		{
			children.Remove(view);
			view.Parent = null;
		}

		public void RemoveAllViews() => children.ToList().ForEach(RemoveView);

		internal override void Attach()
		{
			base.Attach();
			foreach (var child in children) child.Attach();
		}

		public override View FindViewById(int id) => base.FindViewById(id) ?? children.Select(x => x.FindViewById(id)).FirstOrDefault(x => x != null);
	}

	public class ViewTreeObserver : Java.Lang.Object
	{
		public event EventHandler GlobalLayout;
		internal void DispatchGlobalLayout() => GlobalLayout?.Invoke(this, EventArgs.Empty);
	}

	public class Window : Java.Lang.Object
	{
		internal Window(ViewGroup decorView) => DecorView = decorView;
		public View DecorView { get; }
		public int StatusBarColor { get; private set; }
		public void SetStatusBarColor(Graphics.Color color) => StatusBarColor = color.ToArgb();
	}
}

namespace Android.Widget
{
	public class ProgressBar : Views.View
	{
		public ProgressBar(Context context) : base(context) { }
	}

	public class Button : Views.View
	{
		readonly Action onClick;
		internal Button(Context context, string text, Action onClick) : base(context) { Text = text; this.onClick = onClick; }
		public string Text { get; }
		public bool PerformClick()
		{
			onClick();
			return true;
		}
	}
}

namespace Android.Graphics
{
	public readonly struct Color
	{
		readonly int argb;
		public Color(int argb) => this.argb = argb;
		public static Color DarkRed => new Color(unchecked((int)0xFF8B0000));
		/// <summary>
		/// Only hex digits are accepted, so a colour name such as "red" throws FormatException
		/// here, while Android's parseColor knows such names.
		/// </summary>
		public static Color ParseColor(string colorString)
		{
			var hex = colorString.TrimStart('#');
			if (hex.Length == 6) hex = "FF" + hex;
			return new Color(unchecked((int)uint.Parse(hex, NumberStyles.HexNumber)));
		}
		public int ToArgb() => argb;
		public static explicit operator int(Color color) => color.argb;
	}

	public class Rect : Java.Lang.Object
	{
		int left, top, right, bottom;
		public void Set(int left, int top, int right, int bottom) { this.left = left; this.top = top; this.right = right; this.bottom = bottom; }
		public int Width() => right - left;
		public int Height() => bottom - top;
	}

	public class Paint : Java.Lang.Object { }

	public class Bitmap : Java.Lang.Object
	{
		internal Bitmap(byte[] data) => Data = data;
		internal byte[] Data { get; }
	}

	public static class BitmapFactory
	{
		public static Bitmap DecodeByteArray(byte[] data, int offset, int length) => new Bitmap(data.Skip(offset).Take(length).ToArray());
	}
}
