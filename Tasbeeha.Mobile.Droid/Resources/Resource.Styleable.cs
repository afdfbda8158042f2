/*
 * Declares the int arrays for Android's styleable attribute groups inside the nested Styleable
 * class of the partial Resource class. The declaration only supplies the names, and each array
 * stays null until some code assigns it.
 */
namespace Tasbeeha.Mobile.Droid
{
	// The styleable arrays that Resource.designer.cs fills in its static constructor.
	public partial class Resource
	{
		public partial class Styleable
		{
			/// <summary>
			/// Each field is a public, writable static with no initializer, so another part of the
			/// partial class can fill it in. Each array holds the attribute resource ids of one
			/// styleable group. Reading a field before it is filled gives null, and indexing it
			/// then throws NullReferenceException.
			/// </summary>
			public static int[]
				ActionBar, ActionBarLayout, ActionMenuItemView, ActionMenuView, ActionMode,
				ActivityChooserView, AlertDialog, AnimatedStateListDrawableCompat,
				AnimatedStateListDrawableItem, AnimatedStateListDrawableTransition, AppBarLayout,
				AppBarLayoutStates, AppBarLayout_Layout, AppCompatImageView, AppCompatSeekBar,
				AppCompatTextHelper, AppCompatTextView, AppCompatTheme, Badge, BottomAppBar,
				BottomNavigationView, BottomSheetBehavior_Layout, ButtonBarLayout, CardView, Chip,
				ChipGroup, CollapsingToolbarLayout, CollapsingToolbarLayout_Layout, ColorStateListItem,
				CompoundButton, CoordinatorLayout, CoordinatorLayout_Layout, DrawerArrowToggle,
				DrawerLayout, ExtendedFloatingActionButton, ExtendedFloatingActionButton_Behavior_Layout,
				FloatingActionButton, FloatingActionButton_Behavior_Layout, FlowLayout, FontFamily,
				FontFamilyFont, ForegroundLinearLayout, Fragment, FragmentContainerView, GradientColor,
				GradientColorItem, Insets, ItemsViewRendererTheme, LinearLayoutCompat,
				LinearLayoutCompat_Layout, ListPopupWindow, MaterialAlertDialog, MaterialAlertDialogTheme,
				MaterialAutoCompleteTextView, MaterialButton, MaterialButtonToggleGroup, MaterialCalendar,
				MaterialCalendarItem, MaterialCardView, MaterialCheckBox, MaterialRadioButton,
				MaterialShape, MaterialTextAppearance, MaterialTextView, MenuGroup, MenuItem, MenuView,
				NavigationView, PopupWindow, PopupWindowBackgroundState, RangeSlider, RecycleListView,
				RecyclerView, ScrimInsetsFrameLayout, ScrollingViewBehavior_Layout,
				ScrollViewRendererTheme, SearchView, ShapeableImageView, ShapeAppearance, Slider, Snackbar,
				SnackbarLayout, Spinner, StateListDrawable, StateListDrawableItem, SwipeRefreshLayout,
				SwitchCompat, SwitchMaterial, TabItem, TabLayout, TextAppearance, TextInputEditText,
				TextInputLayout, ThemeEnforcement, Toolbar, Tooltip, View, ViewBackgroundHelper,
				ViewPager2, ViewStubCompat;
		}
	}
}
