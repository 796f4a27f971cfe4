#pragma warning disable 1591
// The app's own resource ids (Xamarin generates them from Resources/): one per resource file,
// value and android:id, numbered as aapt numbers them.

namespace VelvoVia.Droid
{
	public partial class Resource
	{
		public partial class Dimension
		{
			/// <summary>
			/// Dimensions use type byte 0x06. The six entries run from 0 to 5 in case-insensitive
			/// name order, so parking_lot_P_text_position sits between the "d" and "r" names.
			/// </summary>
			public const int mainScrollingPanelHeight = 2131099648;
			public const int map_bottom_offset = 2131099649;
			public const int parking_lot_baseline_position = 2131099650;
			public const int parking_lot_disclaimer_text_size = 2131099651;
			public const int parking_lot_P_text_position = 2131099652;
			public const int parking_lot_right_text_position = 2131099653;
		}

		public partial class Drawable
		{
			/// <summary>
			/// Drawables use type 0x02. There are 49 entries, numbered 0 (camera, 2130837504) to 48
			/// (white_rounded_right, 2130837552, which is 0x7F020030).
			/// </summary>
			public const int camera = 2130837504;
			public const int camera_arrow = 2130837505;
			public const int camera_medium = 2130837506;
			/// <summary>
			/// camera, parking_icon and each event_ name come as a base, _medium and _small entry
			/// with consecutive values, in that order.
			/// </summary>
			public const int camera_small = 2130837507;
			public const int cancel_icon_small_red = 2130837508;
			public const int carpark_onboard = 2130837509;
			public const int checkbox = 2130837510;
			public const int checkbox_active = 2130837511;
			/// <summary>
			/// The Id class also has a crosshair (2131230738). The names are equal but the type
			/// bytes differ, so the two values never collide.
			/// </summary>
			public const int crosshair = 2130837512;
			public const int edit_icon_small = 2130837513;
			public const int endofmyroute = 2130837514;
			/// <summary>
			/// The host's screen dump prints a drawable as its entry name in parentheses, for
			/// example "(event_accident)" for this value.
			/// </summary>
			public const int event_accident = 2130837515;
			public const int event_accident_medium = 2130837516;
			public const int event_accident_small = 2130837517;
			public const int event_closedroad = 2130837518;
			public const int event_closedroad_medium = 2130837519;
			public const int event_closedroad_small = 2130837520;
			public const int event_dangerous = 2130837521;
			public const int event_dangerous_medium = 2130837522;
			public const int event_dangerous_small = 2130837523;
			public const int event_roadworks = 2130837524;
			public const int event_roadworks_medium = 2130837525;
			public const int event_roadworks_small = 2130837526;
			public const int event_trafficjam = 2130837527;
			public const int event_trafficjam_medium = 2130837528;
			public const int event_trafficjam_small = 2130837529;
			public const int get_notification = 2130837530;
			public const int green_rounded_left = 2130837531;
			public const int green_rounded_middle = 2130837532;
			public const int green_rounded_right = 2130837533;
			public const int icon = 2130837534;
			public const int information_icon = 2130837535;
			/// <summary>
			/// The Id class also has an entry named loading, with a value from type 0x08.
			/// </summary>
			public const int loading = 2130837536;
			public const int loading_dot = 2130837537;
			public const int material_icon = 2130837538;
			public const int my_position = 2130837539;
			public const int my_position_button = 2130837540;
			public const int my_position_button_active = 2130837541;
			public const int ok_icon_small_green = 2130837542;
			public const int pager_white_left = 2130837543;
			public const int parking_icon = 2130837544;
			public const int parking_icon_medium = 2130837545;
			public const int parking_icon_small = 2130837546;
			public const int report_event = 2130837547;
			public const int startofmyroute = 2130837548;
			public const int traffic_cameras = 2130837549;
			public const int white_rounded_left = 2130837550;
			public const int white_rounded_middle = 2130837551;
			public const int white_rounded_right = 2130837552;
		}

		public partial class Id
		{
			/// <summary>
			/// View ids use type 0x08. The 124 entries run from 2131230720 to 2131230843 and keep
			/// case-insensitive name order, which is why CameraImageProgress and CameraImageView
			/// fall between cameraImageFrame and cameraList.
			/// </summary>
			public const int autoCompleteItem = 2131230720;
			public const int autoCompleteLayout = 2131230721;
			public const int autoCompleteList = 2131230722;
			public const int bottomCommands = 2131230723;
			public const int buttonSort = 2131230724;
			public const int cameraDisclaimer = 2131230725;
			public const int cameraHeading = 2131230726;
			public const int cameraImageFrame = 2131230727;
			public const int CameraImageProgress = 2131230728;
			public const int CameraImageView = 2131230729;
			public const int cameraList = 2131230730;
			public const int cameraPanel = 2131230731;
			public const int cameraRowHeading = 2131230732;
			public const int cameraRowTitle = 2131230733;
			public const int cameraTitle = 2131230734;
			public const int cancelSelect = 2131230735;
			public const int changePassword = 2131230736;
			/// <summary>
			/// The host finds the current fragment by looking up this name with GetIdentifier and
			/// then asking the support fragment manager for the fragment in that container.
			/// </summary>
			public const int content_frame = 2131230737;
			public const int crosshair = 2131230738;
			public const int dayFriday = 2131230739;
			public const int dayMonday = 2131230740;
			public const int daySaturday = 2131230741;
			public const int daySunday = 2131230742;
			public const int dayThursday = 2131230743;
			public const int dayTuesday = 2131230744;
			public const int dayWednesday = 2131230745;
			public const int dotFirst = 2131230746;
			/// <summary>
			/// Dots follows dotFirst because the order ignores case ("dotf" before "dots"), and
			/// this value is one above it.
			/// </summary>
			public const int Dots = 2131230747;
			public const int drawer_layout = 2131230748;
			public const int DrawerMenu = 2131230749;
			public const int email = 2131230750;
			public const int emailLabel = 2131230751;
			public const int errorButton = 2131230752;
			public const int errorText = 2131230753;
			public const int eventsReported = 2131230754;
			public const int eventsReportedLabel = 2131230755;
			public const int extraInfo = 2131230756;
			public const int facebookLogin = 2131230757;
			public const int feature = 2131230758;
			public const int featureCaption = 2131230759;
			public const int featureDescription = 2131230760;
			public const int featureIcon = 2131230761;
			public const int followMe = 2131230762;
			public const int forgotPassword = 2131230763;
			public const int fromText = 2131230764;
			public const int header = 2131230765;
			public const int img1 = 2131230766;
			public const int img2 = 2131230767;
			public const int img3 = 2131230768;
			public const int img4 = 2131230769;
			public const int img5 = 2131230770;
			public const int incidentDescription = 2131230771;
			public const int incidentDetail = 2131230772;
			public const int incidentIcon = 2131230773;
			public const int incidentPanel = 2131230774;
			public const int incidentTime = 2131230775;
			public const int incidentType = 2131230776;
			public const int info = 2131230777;
			public const int karma = 2131230778;
			public const int karmaLabel = 2131230779;
			public const int leftCommand = 2131230780;
			public const int letUsKnow = 2131230781;
			public const int loading = 2131230782;
			public const int login = 2131230783;
			public const int logout = 2131230784;
			public const int main_screen_adView = 2131230785;
			/// <summary>
			/// "tap map" in the host finds the shown MapView with this id and taps the centre of
			/// its camera.
			/// </summary>
			public const int map = 2131230786;
			public const int menuItem = 2131230787;
			public const int menuList = 2131230788;
			public const int myLocation = 2131230789;
			public const int newsletter = 2131230790;
			public const int noAds = 2131230791;
			public const int noCameras = 2131230792;
			public const int noRoutes = 2131230793;
			public const int notificationsTitle = 2131230794;
			public const int OnboardingPager = 2131230795;
			public const int password = 2131230796;
			public const int passwordConfirm = 2131230797;
			public const int popup = 2131230798;
			/// <summary>
			/// The host's "tap ID" finds a shown view by its entry name, so the names as written
			/// here are what its commands take.
			/// </summary>
			public const int popupButton = 2131230799;
			public const int popupText = 2131230800;
			public const int popupTitle = 2131230801;
			public const int purchase = 2131230802;
			public const int radiusLarge = 2131230803;
			public const int radiusMedium = 2131230804;
			public const int radiusSmall = 2131230805;
			public const int register = 2131230806;
			public const int removeAds = 2131230807;
			public const int restore = 2131230808;
			public const int resultCamerasList = 2131230809;
			public const int resultCamerasListDescription = 2131230810;
			public const int resultCamerasListInfo = 2131230811;
			public const int resultCamerasListTitle = 2131230812;
			public const int rightCommand = 2131230813;
			public const int route_list = 2131230814;
			public const int RouteEditFragmentFromTimeTextView = 2131230815;
			public const int RouteEditFragmentToTimeTextView = 2131230816;
			public const int routeFromTo = 2131230817;
			public const int routeLoading = 2131230818;
			public const int routeName = 2131230819;
			public const int routeNotification = 2131230820;
			public const int routes = 2131230821;
			public const int selectEventLayer = 2131230822;
			public const int selectEventTitle = 2131230823;
			public const int send = 2131230824;
			public const int settings = 2131230825;
			public const int settingsToggle = 2131230826;
			public const int showCameras = 2131230827;
			public const int splashIcon = 2131230828;
			public const int splashProgress = 2131230829;
			public const int syncAll = 2131230830;
			public const int textView1 = 2131230831;
			public const int timeRange = 2131230832;
			public const int toText = 2131230833;
			public const int voteDown = 2131230834;
			public const int voteNo = 2131230835;
			public const int votes = 2131230836;
			public const int voteText = 2131230837;
			public const int voteUp = 2131230838;
			public const int voteYes = 2131230839;
			public const int welcome = 2131230840;
			public const int welcomeText1 = 2131230841;
			public const int welcomeText2 = 2131230842;
			public const int welcomeText3 = 2131230843;
		}

		public partial class Layout
		{
			/// <summary>
			/// Layouts use type 0x03. There are 26 entries, from 2130903040 (entry 0) to 2130903065
			/// (entry 25).
			/// </summary>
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
			public const int item_autocomplete = 2130903051;
			public const int item_camera = 2130903052;
			public const int item_menu = 2130903053;
			public const int item_route = 2130903054;
			public const int Main = 2130903055;
			public const int Onboarding = 2130903056;
			public const int OnboardingFragment = 2130903057;
			public const int RegisterActivity = 2130903058;
			public const int ResultsCamerasListItem = 2130903059;
			public const int RouteCamerasFragment = 2130903060;
			public const int RouteEditFragment = 2130903061;
			/// <summary>
			/// Code and the host refer to this layout by exactly this spelling, which is the name
			/// of its entry.
			/// </summary>
			public const int RouteListFragmnet = 2130903062;
			public const int RouteViewFragment = 2130903063;
			public const int ShopFragment = 2130903064;
			public const int SplashScreen = 2130903065;
		}

		public partial class String
		{
			/// <summary>
			/// Strings use type 0x05. There are seven entries, 0 to 6, with the rater_ names first
			/// because of name order.
			/// </summary>
			public const int rater_message = 2131034112;
			public const int rater_no_thanks = 2131034113;
			public const int rater_rate_now = 2131034114;
			public const int rater_remind_later = 2131034115;
			public const int rater_title = 2131034116;
			public const int vote_no = 2131034117;
			public const int vote_yes = 2131034118;
		}

		// the arrays that Resource.Styleable.cs fills
		public partial class Styleable
		{
			/// <summary>
			/// These are static fields with no initializer, so each array is null until it is
			/// assigned. Code that reads one earlier gets null, not an empty array.
			/// </summary>
			public static int[] ActionBar, ActionBarLayout, ActionMenuItemView, ActionMode, ActivityChooserView, AdsAttrs, AlertDialog, AppBarLayout, AppBarLayout_LayoutParams, AppCompatImageView, AppCompatTextView, AppCompatTheme, BottomSheetBehavior_Params, ButtonBarLayout, CollapsingAppBarLayout_LayoutParams, CollapsingToolbarLayout, CompoundButton, CoordinatorLayout, CoordinatorLayout_LayoutParams, DesignTheme, DrawerArrowToggle, FloatingActionButton, ForegroundLinearLayout, LinearLayoutCompat, LinearLayoutCompat_Layout, ListPopupWindow, LoadingImageView, MapAttrs, MediaRouteButton, MenuGroup, MenuItem, MenuView, MvxBinding, MvxControl, MvxExpandableListView, MvxImageView, MvxListView, MvxRecyclerView, NavigationView, PopupWindow, PopupWindowBackgroundState, RecyclerView, ScrimInsetsFrameLayout, ScrollingViewBehavior_Params, SearchView, SnackbarLayout, Spinner, SwitchCompat, TabItem, TabLayout, TextAppearance, TextInputLayout, Toolbar, View, ViewBackgroundHelper, ViewStubCompat, com_facebook_like_view, com_facebook_login_view, com_facebook_profile_picture_view;
		}
	}
}
#pragma warning restore 1591
