// Stand-in for Xamarin.Android's Android.Views (View, ViewGroup, the window manager's display) and
// Android.Widget (FrameLayout, RelativeLayout.LayoutParams). Views draw nothing: MonoGame draws the game.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Android.Content;
using Android.Util;

namespace Android.Views
{
	public enum ViewStates
	{
		Visible = 0,
		Invisible = 4,
		Gone = 8,
	}

	public class View
	{
		public View(Context context)
		{
		}

		public ViewStates Visibility { get; set; }

		public bool IsShown
		{
			get { return Visibility == ViewStates.Visible; }
		}
	}

	public class ViewGroup : View
	{
		List<View> children = new List<View>();

		public ViewGroup(Context context) : base(context)
		{
		}

		public class LayoutParams
		{
			public const int MatchParent = -1;
			public const int WrapContent = -2;

			public LayoutParams(int width, int height)
			{
				Width = width;
				Height = height;
			}

			public int Width { get; set; }
			public int Height { get; set; }
		}

		public int ChildCount
		{
			get { return children.Count; }
		}

		public View GetChildAt(int index)
		{
			return children[index];
		}

		public void AddView(View child, LayoutParams layoutParams)
		{
			children.Add(child);
		}
	}

	public interface IWindowManager
	{
		Display DefaultDisplay { get; }
	}

	class DefaultWindowManager : IWindowManager
	{
		public Display DefaultDisplay
		{
			get { return new Display(); }
		}
	}

	public class Display
	{
		const uint SDL_INIT_VIDEO = 0x20;

		struct SDL_Rect
		{
			public int x, y, w, h;
		}

		[DllImport("libSDL2-2.0.so.0")]
		static extern int SDL_InitSubSystem(uint flags);
		[DllImport("libSDL2-2.0.so.0")]
		static extern void SDL_QuitSubSystem(uint flags);
		[DllImport("libSDL2-2.0.so.0")]
		static extern int SDL_GetDisplayBounds(int displayIndex, out SDL_Rect rect);

		/// <summary>
		/// The size of the screen (the first display, read through SDL, which MonoGame uses too; SDL's
		/// video part is counted, so this works before and while the game runs). The density is an
		/// hdpi phone's (240 dpi), the kind of phone a 480x800 screen stands for: an X server reports
		/// no real screen size.
		/// </summary>
		public void GetMetrics(DisplayMetrics outMetrics)
		{
			SDL_Rect r;
			SDL_InitSubSystem(SDL_INIT_VIDEO);
			SDL_GetDisplayBounds(0, out r);
			SDL_QuitSubSystem(SDL_INIT_VIDEO);
			outMetrics.WidthPixels = r.w;
			outMetrics.HeightPixels = r.h;
			outMetrics.Density = 1.5f;
		}
	}
}

namespace Android.Widget
{
	using Android.Views;

	public enum LayoutRules
	{
		AlignParentLeft = 9,
		AlignParentTop = 10,
	}

	public class FrameLayout : ViewGroup
	{
		public FrameLayout(Context context) : base(context)
		{
		}
	}

	public class RelativeLayout : ViewGroup
	{
		public RelativeLayout(Context context) : base(context)
		{
		}

		public new class LayoutParams : ViewGroup.LayoutParams
		{
			public LayoutParams(int w, int h) : base(w, h)
			{
			}

			/// <summary>
			/// Nothing is laid out here: MonoGame draws the game over the whole window.
			/// </summary>
			public void AddRule(LayoutRules verb)
			{
			}
		}
	}
}
