#pragma warning disable 1591
// The app's own resource ids (Xamarin generates them from Resources/): one per resource file,
// value and android:id, numbered as aapt numbers them.

namespace VelvoVia.Droid
{
	public partial class Resource
	{
		public partial class Dimension
		{
			public const int mainScrollingPanelHeight = 2131099648;
			public const int map_bottom_offset = 2131099649;
			public const int parking_lot_baseline_position = 2131099650;
			public const int parking_lot_disclaimer_text_size = 2131099651;
			public const int parking_lot_P_text_position = 2131099652;
			public const int parking_lot_right_text_position = 2131099653;
		}

		public partial class Drawable
		{
			public const int camera_arrow = 2130837504;
			public const int icon = 2130837505;
			public const int loading = 2130837506;
			public const int loading_dot = 2130837507;
			public const int material_icon = 2130837508;
		}

		public partial class Id
		{
			public const int autoCompleteLayout = 2131230720;
			public const int buttonSort = 2131230721;
			public const int CameraImageProgress = 2131230722;
			public const int CameraImageView = 2131230723;
			public const int cameraList = 2131230724;
			public const int content_frame = 2131230725;
			public const int dotFirst = 2131230726;
			public const int Dots = 2131230727;
			public const int drawer_layout = 2131230728;
			public const int DrawerMenu = 2131230729;
			public const int fromText = 2131230730;
			public const int img1 = 2131230731;
			public const int img2 = 2131230732;
			public const int img3 = 2131230733;
			public const int img4 = 2131230734;
			public const int img5 = 2131230735;
			public const int main_screen_adView = 2131230736;
			public const int map = 2131230737;
			public const int OnboardingPager = 2131230738;
			public const int resultCamerasList = 2131230739;
			public const int resultCamerasListDescription = 2131230740;
			public const int resultCamerasListInfo = 2131230741;
			public const int resultCamerasListTitle = 2131230742;
			public const int route_list = 2131230743;
			public const int RouteEditFragmentFromTimeTextView = 2131230744;
			public const int RouteEditFragmentToTimeTextView = 2131230745;
			public const int textView1 = 2131230746;
			public const int toText = 2131230747;
		}

		public partial class Layout
		{
			public const int CamerasResultPage = 2130903040;
			public const int CameraViewFragment = 2130903041;
			public const int ChangePasswordActivity = 2130903042;
			public const int ErrorScreenActivity = 2130903043;
			public const int FeatureVotingFragment = 2130903044;
			public const int ForgotPasswordActivity = 2130903045;
			public const int FragmentCameraList = 2130903046;
			public const int FragmentIncidentDetails = 2130903047;
			public const int FragmentLogin = 2130903048;
			public const int FragmentMainScreen = 2130903049;
			public const int FragmentMyProfile = 2130903050;
			public const int Main = 2130903051;
			public const int Onboarding = 2130903052;
			public const int OnboardingFragment = 2130903053;
			public const int RegisterActivity = 2130903054;
			public const int ResultsCamerasListItem = 2130903055;
			public const int RouteCamerasFragment = 2130903056;
			public const int RouteEditFragment = 2130903057;
			public const int RouteListFragmnet = 2130903058;
			public const int RouteViewFragment = 2130903059;
			public const int ShopFragment = 2130903060;
			public const int SplashScreen = 2130903061;
		}

		public partial class String
		{
			public const int rater_message = 2131034112;
			public const int rater_no_thanks = 2131034113;
			public const int rater_rate_now = 2131034114;
			public const int rater_remind_later = 2131034115;
			public const int rater_title = 2131034116;
		}

		// the arrays that Resource.2.Designer.cs fills
		public partial class Styleable
		{
			public static int[] ActionBar, ActionBarLayout, ActionMenuItemView, ActionMode, ActivityChooserView, AdsAttrs, AlertDialog, AppBarLayout, AppBarLayout_LayoutParams, AppCompatImageView, AppCompatTextView, AppCompatTheme, BottomSheetBehavior_Params, ButtonBarLayout, CollapsingAppBarLayout_LayoutParams, CollapsingToolbarLayout, CompoundButton, CoordinatorLayout, CoordinatorLayout_LayoutParams, DesignTheme, DrawerArrowToggle, FloatingActionButton, ForegroundLinearLayout, LinearLayoutCompat, LinearLayoutCompat_Layout, ListPopupWindow, LoadingImageView, MapAttrs, MediaRouteButton, MenuGroup, MenuItem, MenuView, MvxBinding, MvxControl, MvxExpandableListView, MvxImageView, MvxListView, MvxRecyclerView, NavigationView, PopupWindow, PopupWindowBackgroundState, RecyclerView, ScrimInsetsFrameLayout, ScrollingViewBehavior_Params, SearchView, SnackbarLayout, Spinner, SwitchCompat, TabItem, TabLayout, TextAppearance, TextInputLayout, Toolbar, View, ViewBackgroundHelper, ViewStubCompat, com_facebook_like_view, com_facebook_login_view, com_facebook_profile_picture_view;
		}
	}
}
#pragma warning restore 1591
