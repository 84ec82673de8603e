/*
 * Presents and drives the application's main window through the IMainForm it is handed. It builds
 * the main menu, the tray menu, the command buttons and the live-view surface, and wires the
 * form's events, the TWAIN messenger, the profile and settings notifications and the camera
 * controller's observables to handlers that run on UIScheduler. SetMainForm must run before the
 * form loads: it creates every control the later handlers touch, and OnShown then subscribes to
 * the controller and starts the camera connection. Shared state includes appMode (Standalone,
 * TWAIN or Terminating), the pending-capture flag, the compact-mode flag and the shown profile
 * name. Each capture command disables the interface through UpdateInterface(false), calls the
 * controller, and is re-enabled by CommandCompleted.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Windows.Forms;
using ImageProcessorModule;
using Mars.Common;
using Mars.Common.Classes;
using Mars.Common.Cameras;
using Mars.Common.Controls;
using Mars.Common.Core;
using Mars.Common.Core.Classes;
using Mars.Common.Exceptions;
using Mars.Common.Interfaces;
using Mars.Common.Logging;
using Mars.Common.Tools;
using Mars.Guardant.Services;
using Mars.quariVia.Core.CaptureDestinations;
using Mars.quariVia.Core.Concurrency;
using Mars.quariVia.Core.Controls;
using Mars.quariVia.Core.Messaging;
using Mars.quariVia.Core.Messaging.Twain;
using Mars.quariVia.Core.Options;
using Mars.quariVia.Core.Overlay;
using Mars.quariVia.Core.Processing;
using Mars.quariVia.Core.Profiles;
using Mars.quariVia.Core.Properties;
using Mars.quariVia.Core.Protection;
using Mars.quariVia.Core.Services;
using Mars.quariVia.Core.UI.InfoBar;
using Mars.quariVia.Core.ImageProcessing;

namespace Mars.quariVia.Core.UI
{
	/// <summary>
	/// Subclasses must implement UpdateInterfaceInternal and may override the virtual hooks for
	/// menus, buttons, sizing and Shown. The public services are assigned through their setters and
	/// must be in place before SetMainForm, because building the controls already uses VoiceService
	/// and Icon.
	/// </summary>
	[ServiceMeta(Shared = true)]
	public abstract class MainFormPresenterBase : IService, IMainFormPresenter, IMessageHandler, IHasOverlay, IQuariViaCommandsHandler, ICameraCommandsHandler
	{
		#region Designer
		/// <summary>
		/// Menu fields are assigned inside CreateMainMenuItems. An override of that method must
		/// still assign them, because UpdateInterface and LockedModeChanged dereference every one
		/// of them.
		/// </summary>
		protected MenuItemAdapter miAdminLockSettings;
		protected MenuItemAdapter miAdminPassword;
		protected MenuItemAdapter miLiveViewExposureControl;
		protected MenuItemAdapter miUpdateAeAf;
		protected MenuItemAdapter miCaptureToTwain;
		protected MenuItemAdapter miCaptureToFile;
		protected MenuItemAdapter miCaptureToClipboard;
		protected MenuItemAdapter miReconnect;
		protected MenuItemAdapter miRotateRight;
		protected MenuItemAdapter miRotateLeft;
		protected MenuItemAdapter miRotationReset;
		protected MenuItemAdapter miCameraSettings;
		protected MenuItemAdapter miSelectCamera;
		protected MenuItemAdapter miSetGrid;
		protected MenuItemAdapter miSetCrossHair;
		protected MenuItemAdapter miWindowMode;
		protected MenuItemAdapter miCompactMode;
		protected MenuItemAdapter miNewProfile;
		protected MenuItemAdapter miUpdateProfile;
		protected MenuItemAdapter miProfileManager;
		protected MenuItemAdapter miOptions;
		protected MenuItemAdapter miProcessingSettings;
		protected MenuItemAdapter miLockOnExit;

		/// <summary>
		/// Button fields are assigned by the configure callbacks in GetButtons when CommandsPanel
		/// creates each button, so an overriding GetButtons must still set them.
		/// </summary>
		protected CommandLink btnCaptureToTwain;
		protected CommandLink btnCaptureToFile;
		protected CommandLink btnRotateRight;
		protected CommandLink btnRotateLeft;
		protected CommandLink btnUpdateAeAf;
		protected CommandLink btnCameraSettings;
		protected CommandLink btnProcessingSettings;
		protected CommandLink btnClose;
		protected CommandLink btnSelectProfile;
		protected CommandLink btnCaptureToClipboard;

		/// <summary>
		/// Kept protected so derived presenters can reach the View menu after it is built.
		/// </summary>
		protected MenuItemAdapter menuView;
		/// <summary>
		/// Created in BuildButtons; the VisibleChanged handlers use it at event time to repack the
		/// buttons.
		/// </summary>
		private CommandsPanel commandsPanel;
		#endregion Designer

		public Icon Icon { get; set; }

		public IApplicationController ApplicationController { get; set; }

		public IBusyIndicatorService BusyIndicator { get; set; }

		public IStatusService StatusService { get; set; }

		public IScheduler UIScheduler { get; set; }

		public ICameraSettingsUI CameraSettingsUI { get; set; }

		public IMessagingService MessagingService { get; set; }

		public IAuthorizationService AuthService { get; set; }

		public IProfilesUI ProfilesUI { get; set; }

		/// <summary>
		/// These factories are invoked anew on every menu click or use, never cached here.
		/// </summary>
		public Func<IHelpService> HelpServiceFactory { get; set; }

		public Func<IUpdaterService> UpdaterServiceFactory { get; set; }

		public Func<IAboutService> AboutServiceFactory { get; set; }

		public Func<IOptionsService> OptionsServiceFactory { get; set; }

		public IVoiceService VoiceService { get; set; }

		/// <summary>
		/// Lazy, so the updater is created on the first Update call, which comes from OnLoad,
		/// OnResize or UpdateInterface.
		/// </summary>
		public Lazy<CommonInfoUpdater> InfoBarUpdater { get; set; }

		public FileCaptureDestination FileCaptureDestination { get; set; }

        public TwainCaptureDestination TwainCaptureDestination { get; set; }

        public ClipboardCaptureDestination ClipboardCaptureDestination { get; set; }

		private IMainForm mainForm;
		/// <summary>
		/// Set by Capture and cleared by CaptureWhenRequested once a frame is showing, so several
		/// scheduled checks produce a single capture.
		/// </summary>
		private bool shouldCapture;
		/// <summary>
		/// startedMode records how the process began; appMode is the current mode, which TWAIN
		/// start and end events flip back and forth.
		/// </summary>
		private ApplicationMode startedMode = ApplicationMode.Standalone;
		private ApplicationMode appMode = ApplicationMode.Standalone;
		/// <summary>
		/// Width and height of everything around the live view, measured in OnLoad; preview-size
		/// changes add it back to get the form size.
		/// </summary>
		private Size sizeWithoutPlayer;
		private LiveViewSurface liveViewSurface;
		private List<MenuItemAdapter> menuItems;
		private bool isCompactMode;
		private OverlayController overlayController;
		private string profileName;
		/// <summary>
		/// Subscription to the camera-settings window visibility, disposed when the form closes.
		/// </summary>
		private IDisposable cameraSettingsUIstate;

		protected bool IsTwainMode
		{
			// Reads the current mode, so it is true only between a TWAIN start event and its end,
			// or after SetTwainMode.
			get { return appMode == ApplicationMode.TWAIN; }
		}

		public bool IsCameraConnected
		{
			get { return ApplicationController.IsCameraConnected; }
		}

		public Size PreviewFrameSize
		{
			get { return ApplicationController.PreviewFrameSize; }
		}

		public Size LiveViewSize
		{
			// Valid only after SetMainForm has created the surface.
			get { return liveViewSurface.Size; }
		}

		#region TWAIN

		/// <summary>
		/// Called before TWAIN dialog shows on the screen.
		/// </summary>
		public void OnTwainStart()
		{
			// Marshals the mode change onto UIScheduler so the TWAIN menu item and button are
			// changed there.
			UIScheduler.Schedule(() => ChangeAppMode(ApplicationMode.TWAIN));
		}

		/// <summary>
		/// Called after TWAIN dialog closed.
		/// </summary>
		public void OnTwainEnd()
		{
			// Once shutdown has begun, the mode is left as Terminating so OnFormClosing keeps
			// treating the close as final and does not hide to the tray.
			if (appMode == ApplicationMode.Terminating)
			{
				return;
			}

			UIScheduler.Schedule(() => ChangeAppMode(ApplicationMode.Standalone));
		}

		private void ChangeAppMode(ApplicationMode mode)
		{
			appMode = mode;

			// TWAIN capture is offered only in TWAIN mode with a camera connected.
			bool enabled = IsTwainMode && IsCameraConnected;
			miCaptureToTwain.Enabled = btnCaptureToTwain.Enabled = enabled;

			// A process started in TWAIN mode with CloseOnCapture set closes its window as soon as
			// it falls back to standalone, which happens when the TWAIN dialog ends.
			if (startedMode == ApplicationMode.TWAIN && appMode == ApplicationMode.Standalone && Settings.Default.CloseOnCapture)
			{
				CloseMainForm();
			}
		}

		#endregion TWAIN

		#region MessageHandler

		public void Activate()
		{
			// Showing happens on the UI scheduler regardless of which thread asked for activation.
			UIScheduler.Schedule(ShowMainForm);
		}

		public void Capture()
		{
			// The capture runs once the live view shows the camera's frames (see OnShown), or at
			// once when it already does.
			shouldCapture = true;
			UIScheduler.Schedule(CaptureWhenRequested);
		}

		private void CaptureWhenRequested()
		{
			// Both a pending request and a displayed frame are required. The PreviewStarted
			// subscription in OnShown schedules this check again, so a request made before the
			// first frame still runs once the preview is up.
			if (!shouldCapture || liveViewSurface.Image == null)
			{
				return;
			}
			shouldCapture = false;
			CaptureInCurrentMode();
		}

		public void Shutdown()
		{
			// SingleOrDefault expects at most one open ImageProcessorForm. The form is closed on
			// its own control's thread and waited for before Application.Exit runs.
			ImageProcessorForm imageProcForm = Application.OpenForms.OfType<ImageProcessorForm>().SingleOrDefault();
			if (imageProcForm != null)
			{
				new ControlScheduler(imageProcForm).ScheduleAndWait(imageProcForm.Close);
			}
				
			Application.Exit();
		}

		private void ShowMainForm()
		{
			// Show is skipped when already visible, but the window is brought to the front in both
			// cases.
			if (!mainForm.Visible)
			{
				mainForm.Show();
			}

			UnmanagedUtilities.BringAppToFront(mainForm.Handle);
		}

		#endregion MessageHandler

		public void SetTwainMode()
		{
			// Setting startedMode as well is what lets ChangeAppMode close the window when the
			// TWAIN session ends.
			startedMode = appMode = ApplicationMode.TWAIN;
		}

		public void SetShouldCapture()
		{
			Capture();
		}

		public void SetMainForm(IMainForm form)
		{
			// Form events are hooked first, then the controls are built. The settings
			// subscriptions come after InitControls because their handlers write to
			// btnSelectProfile and commandsPanel.
			mainForm = form;

			SubscribeToMainFormEvents();
			SubscribeToTwainEvents();

			InitControls();
			InitTextAndIcon();

			SubscribeToSettingsChanges();
			// Menu lambdas reach overlayController only when clicked, so creating it after the
			// menus is enough.
			overlayController = new OverlayController(this);
		}

		private void SubscribeToMainFormEvents()
		{
			// Handlers stay attached for the life of the form; nothing here detaches them.
			mainForm.Load += OnLoad;
			mainForm.Shown += OnShown;
			mainForm.FormClosing += OnFormClosing;
			mainForm.FormClosed += OnFormClosed;
			mainForm.VisibleChanged += OnFormVisibleChanged;
			mainForm.SizeChanged += OnSizeChanged;
			mainForm.ResizeBegin += OnResizeBegin;
			mainForm.Resize += OnResize;
			mainForm.ResizeEnd += OnResizeEnd;
		}

		private void SubscribeToTwainEvents()
		{
			// The singleton messenger's events are forwarded without unsubscription.
			TwainMessenger.Instance.OnTwainStart += (s, e) => OnTwainStart();
			TwainMessenger.Instance.OnTwainEnd += (s, e) => OnTwainEnd();
		}

		/// <summary>
		/// Every stream below is observed on UIScheduler because its handler changes controls. The
		/// update stream only passes notifications for the profile currently shown, and the reset
		/// stream only passes changes of Profile that leave it null or empty.
		/// </summary>
		private void SubscribeToSettingsChanges()
		{
			// Show Profile Name on Startup/Profile change
			Observable.FromEventPattern<EventArgs<string>>(
				h => CoreModuleAppSettings.ProfileChanged += h, h => CoreModuleAppSettings.ProfileChanged -= h)
					.Select(args => args.EventArgs.Data)
					.ObserveOn(UIScheduler)
					.Subscribe(ProfileChanged);

			// Name is Set
			Observable.FromEventPattern<EventArgs<string>>(
				h => CoreModuleAppSettings.ProfileUpdated += h, h => CoreModuleAppSettings.ProfileUpdated -= h)
					.Select(args => args.EventArgs.Data)
					.Where(name => profileName == name)
					.ObserveOn(UIScheduler)
					.Subscribe(_ => {
                                                             // Fires only when the updated name matches
                                                             // profileName, clearing the modified star.
                                                             CurrentProfileUpdated();
                                                     });

			// Save Profile
			Observable.FromEventPattern(
				h => CoreModuleAppSettings.ProfileSaving += h, h => CoreModuleAppSettings.ProfileSaving -= h)
					.ObserveOn(UIScheduler)
                    .Subscribe(_ => ProfileSaving());

			// Modify profile
			Observable.FromEventPattern(
				h => CoreModuleAppSettings.LatestProfileModified += h, h => CoreModuleAppSettings.LatestProfileModified -= h)
					.ObserveOn(UIScheduler)
					.Subscribe(_ => ProfileModified());

			// Reset current Profile
			Observable.FromEventPattern<PropertyChangedEventArgs>(Settings.Default, "PropertyChanged")
				.Where(e => e.EventArgs.PropertyName == "Profile")
				.ObserveOn(UIScheduler)
				.Select(_ => Settings.Default.Profile).Where(string.IsNullOrEmpty)
				.Subscribe(_ => CurrentProfileReset());

			// Touchscreen interface
			Observable.FromEventPattern<PropertyChangedEventArgs>(Settings.Default, "PropertyChanged")
				.Where(e => e.EventArgs.PropertyName == "TouchscreenInterface")
				.ObserveOn(UIScheduler)
                .Subscribe(_ => ApplyTouchscreenInterface());
		}

		private void InitControls()
		{
			// BuildMainMenu creates the mi* fields and BuildButtons creates the btn* fields.
			// CustomizeUI runs last, so an override sees every control.
			BuildMainMenu();
			BuildTrayMenu();
			InitMainPanel();
			BuildButtons();
			CustomizeUI(mainForm);
		}

		protected virtual void CustomizeUI(IMainForm mainForm)
		{ }
			
		private void InitMainPanel()
		{
			AddLiveView();
			// The countdown control needs the surface, so the live view is added first.
			VoiceService.AddCountDownControl(mainForm.MainPanel, liveViewSurface);
		}

		private void AddLiveView()
		{
			// Docked to fill and not self-resizing, so the surface follows the form and preview
			// zoom works by resizing the form.
			liveViewSurface = new LiveViewSurface {
				IsAutoresizable = false,
				BackColor = Color.Black,
				ForeColor = Color.Black,
				Dock = DockStyle.Fill
			};

			mainForm.MainPanel.Controls.Add(liveViewSurface);
		}

		private void BuildMainMenu()
		{
			CreateMainMenuItems();
			// The same adapters are later turned into a context menu through GetMenuItem when
			// compact mode is on.
			mainForm.MainMenu.Items.AddRange(menuItems.Select(x => x.GetToolStripItem()).ToArray());
		}

		/// <summary>
		/// Must fill menuItems and assign the mi* fields. The View entries pass percentages to
		/// SetPreviewSize, where 100 leaves the preview unscaled.
		/// </summary>
		protected virtual void CreateMainMenuItems()
		{
			var menuFile = new MenuItemAdapter(Resources.Main_MenuFile)
			{
				Items = {
                    (miOptions = new MenuItemAdapter(Resources.Main_MenuOptions, null, OnOptionsClick)
                    {
                        ShortcutKeys = Keys.O | Keys.Alt
                    }),
                    (miProcessingSettings = new MenuItemAdapter(Resources.Main_MenuProcessingSettings, null, (s, e) => ShowProcessingSettings())),
					new MenuItemSeparator(),
                    new MenuItemAdapter(Resources.Main_MenuExit, null, OnExitClick)
                    {
                        ShortcutKeys = Keys.X | Keys.Alt
                    }
				}
			};

			menuView = new MenuItemAdapter(Resources.Main_MenuView)
			{
				Items = {
                    (miCameraSettings = new MenuItemAdapter(Resources.Main_MenuCameraSettings, null, (s, e) => ToggleCameraSettings())
                    {
                        ShortcutKeys = Keys.F3
                    }),
					new MenuItemSeparator(),
                    (miWindowMode = new MenuItemAdapter(Resources.Main_WindowMode, null, (s, e) => SetCompactMode(false))
                    {
                        Checked = !Settings.Default.CompactMode
                    }),
                    (miCompactMode = new MenuItemAdapter(Resources.Main_CompactMode, null, (s, e) => SetCompactMode(true))
                    {
                        Checked = Settings.Default.CompactMode
                    }),
					new MenuItemSeparator(),
                    new MenuItemAdapter("10%", null, (s, e) => SetPreviewSize(10))
                    {
                        ShortcutKeys = Keys.D1 | Keys.Alt
                    },
                    new MenuItemAdapter("25%", null, (s, e) => SetPreviewSize(25))
                    {
                        ShortcutKeys = Keys.D2 | Keys.Alt
                    },
                    new MenuItemAdapter("33%", null, (s, e) => SetPreviewSize(33))
                    {
                        ShortcutKeys = Keys.D3 | Keys.Alt
                    },
                    new MenuItemAdapter("50%", null, (s, e) => SetPreviewSize(50))
                    {
                        ShortcutKeys = Keys.D4 | Keys.Alt
                    },
                    new MenuItemAdapter("75%", null, (s, e) => SetPreviewSize(75))
                    {
                        ShortcutKeys = Keys.D5 | Keys.Alt
                    },
                    new MenuItemAdapter(Resources.Main_MenuActualSize, null, (s, e) => SetPreviewSize(100))
                    {
                        ShortcutKeys = Keys.Multiply | Keys.Alt, ShortcutKeyDisplayString = "Alt+*"
                    },
                    new MenuItemAdapter("150%", null, (s, e) => SetPreviewSize(150))
                    {
                        ShortcutKeys = Keys.D6 | Keys.Alt
                    },
                    new MenuItemAdapter("200%", null, (s, e) => SetPreviewSize(200))
                    {
                        ShortcutKeys = Keys.D7 | Keys.Alt
                    },
                    new MenuItemAdapter("250%", null, (s, e) => SetPreviewSize(250))
                    {
                        ShortcutKeys = Keys.D8 | Keys.Alt
                    },
                    new MenuItemAdapter("300%", null, (s, e) => SetPreviewSize(300))
                    {
                        ShortcutKeys = Keys.D9 | Keys.Alt
                    },
                    new MenuItemAdapter("400%", null, (s, e) => SetPreviewSize(400))
                    {
                        ShortcutKeys = Keys.D0 | Keys.Alt
                    }
				}
			};

			// Each capture item has its own function key, and its click goes through the same
			// enabled check as the matching button.
			var menuCamera = new MenuItemAdapter(Resources.Main_MenuCamera)
			{
				Items = {
                    (miUpdateAeAf = new MenuItemAdapter(Resources.Main_UpdateAeAf, null, (s, e) => UpdateAeAf()) { ShortcutKeys = Keys.F2 }),
                    (miCaptureToTwain = new MenuItemAdapter(Resources.Main_CaptureToTwain, null, (s, e) => CaptureToTwain()) { ShortcutKeys = Keys.F4 }),
					(miCaptureToFile = new MenuItemAdapter(Resources.Main_CaptureToFile, null, (s, e) => CaptureToFile()) { ShortcutKeys = Keys.F5 }),
					(miCaptureToClipboard = new MenuItemAdapter(Resources.Main_CaptureToClipboard, null, (s, e) => CaptureToClipboard()) { ShortcutKeys = Keys.F6 }),
					new MenuItemSeparator(),
                    (miSelectCamera = new MenuItemAdapter(Resources.Main_MenuSelectCamera, null, (s, e) => SelectCamera())),
                    (miReconnect = new MenuItemAdapter(Resources.Main_MenuReconnectCamera, null, (s, e) => ReconnectCamera())),
                }
			};

			// Rotation goes straight to the controller; grid and crosshair go to
			// overlayController.
			var menuLiveView = new MenuItemAdapter(Resources.Main_MenuLiveView)
			{
				Items = {
                    (miRotateRight = new MenuItemAdapter(Resources.Main_RotateRight, null, (s, e) => ApplicationController.RotateRight())),
                    (miRotateLeft = new MenuItemAdapter(Resources.Main_RotateLeft, null, (s, e) => ApplicationController.RotateLeft())),
                    (miRotationReset = new MenuItemAdapter(Resources.Main_ResetRotation, null, (s, e) => ApplicationController.RotationReset())),
					new MenuItemSeparator(),
                    (miSetGrid = new MenuItemAdapter(Resources.Main_SetGrid, null, (s, e) => overlayController.SelectGrid())),
                    (miSetCrossHair = new MenuItemAdapter(Resources.Main_SetCrossHair, null, (s, e) => overlayController.SelectCrossHair())),
                    (miLiveViewExposureControl = new MenuItemAdapter(Resources.Main_ExposureControl, null,
                        (s, e) => {
                                      // The item's own check state is the record of whether
                                      // exposure control is on; it is flipped first and the new
                                      // value is sent.
                                      miLiveViewExposureControl.Checked = !miLiveViewExposureControl.Checked;
                                      ApplicationController.EnableExposureControl(miLiveViewExposureControl.Checked);
                              }))
				}
			};

			// Right-aligned admin entries; most are disabled by LockedModeChanged while the
			// settings are locked.
			var menuAdmin = new MenuItemAdapter(Resources.Main_MenuAdmin)
			{
				Alignment = ToolStripItemAlignment.Right,
				Items = {
                    (miAdminLockSettings = new MenuItemAdapter(Resources.Main_BlockParameters, null, (s, e) => ToggleLockedMode())),
                    (miLockOnExit = new MenuItemAdapter(Resources.Main_BlockOnExit, null, (s, e) => ToggleLockOnExit())),
                    (miAdminPassword = new MenuItemAdapter(
                        Resources.Main_Password, Resources.AdminPasswordImage, (s, e) => ChangePassword()
                        )),
					new MenuItemSeparator(),
                    (miUpdateProfile = new MenuItemAdapter(Resources.Main_MenuUpdateProfile, null, (s, e) => UpdateProfile())),
                    (miNewProfile = new MenuItemAdapter(Resources.Main_MenuNewProfile, null, (s, e) => NewProfile())),
                    (miProfileManager = new MenuItemAdapter(Resources.ProfileManager, null, (s, e) => ShowProfileManager())),
				}
			};

			// The help service factories are called at click time, so no service is created until
			// an item is used.
			var menuHelp = new MenuItemAdapter(Resources.HelpImage)
			{
				ContextMenuText = Resources.Main_Help,
				Alignment = ToolStripItemAlignment.Right,
				ImageAlign = ContentAlignment.MiddleCenter,
				TextImageRelation = TextImageRelation.TextBeforeImage,
                Items = {
                    new MenuItemAdapter(Resources.Main_Help, null, (s, e) => HelpServiceFactory().ShowHelpContent()) { ShortcutKeys = Keys.F1 },
                    new MenuItemAdapter(Resources.Main_SendErrorReport, null, (s, e) => HelpServiceFactory().SendErrorReport()),
					new MenuItemSeparator(),
                    new MenuItemAdapter(Resources.Main_CheckForUpdates, null, (s, e) => UpdaterServiceFactory().CheckUpdate(false)),
                    new MenuItemAdapter(Resources.Main_About, null, (s, e) => AboutServiceFactory().Show())
                }
			};

			// This list fixes the top-level order, and the right-aligned separator and help menu
			// are placed after the admin menu.
			menuItems = new List<MenuItemAdapter> {
					menuFile,
					menuView,
					menuCamera,
					menuLiveView,
					menuAdmin,
					new MenuItemSeparator { Alignment = ToolStripItemAlignment.Right },
					menuHelp
			};

		}

		private void BuildTrayMenu()
		{
			mainForm.TrayMenu.Items.Add(Resources.Tray_Restore, null, OnRestoreClick);
			mainForm.TrayMenu.Items.Add(new ToolStripSeparator());
			mainForm.TrayMenu.Items.Add(Resources.Tray_Close, null, OnExitClick);
			// Double-clicking the tray icon restores the window just as the tray Restore item
			// does.
			mainForm.TrayIcon.DoubleClick += OnRestoreClick;
		}

		private void InitTextAndIcon()
		{
			// The form and the tray icon share the one Icon.
			mainForm.Icon = mainForm.TrayIcon.Icon = Icon;

			string formTitle = AppInfo.ProductName;

			// In demo mode the title gets a suffix, which shows in both the window caption and the
			// tray tooltip.
			if (ProtectionStatus.DemoMode)
			{
				formTitle += " - " + TxtRes.DemoMode;
			}

			mainForm.Text = mainForm.TrayIcon.Text = formTitle;
		}

		private void BuildButtons()
		{
			// The panel fills the form's right panel; its buttons come from GetButtons.
			commandsPanel = new CommandsPanel {
				Dock = DockStyle.Fill,
				Parent = mainForm.RightPanel
			};

			List<ButtonInfo> buttons = GetButtons();
			// Each ButtonInfo supplies a caption, a click handler and a configure callback that
			// receives the created button. Touchscreen borders are applied once all the buttons
			// exist.
			buttons.ForEach(x => commandsPanel.AddPanelButton(x.Caption, x.Handler, x.Configure));
			ApplyTouchscreenInterface();
		}

		/// <summary>
		/// Overrides decide which buttons exist, but each configure callback must store its button
		/// in the matching field.
		/// </summary>
		protected virtual List<ButtonInfo> GetButtons()
		{
			var buttons = new List<ButtonInfo>
			{
				new ButtonInfo(Resources.Main_CaptureToTwain, (s, e) => CaptureToTwain(), button => {
						// Visibility is bound to a setting; each change repacks the panel and
						// recomputes the capture captions.
						btnCaptureToTwain = button;
						btnCaptureToTwain.AddBinding(c => c.Visible, Settings.Default, ds => ds.ShowCaptureToTwainButton);
						btnCaptureToTwain.VisibleChanged += (s, e) => commandsPanel.RepositionButtons();
						btnCaptureToTwain.VisibleChanged += (s, e) => FixCaptureButtonsText();
				}),
				new ButtonInfo(Resources.Main_CaptureToFile, (s, e) => CaptureToFile(), button => {
						btnCaptureToFile = button;
						btnCaptureToFile.AddBinding(c => c.Visible, Settings.Default, ds => ds.ShowCaptureToFileButton);
						btnCaptureToFile.VisibleChanged += (s, e) => commandsPanel.RepositionButtons();
						btnCaptureToFile.VisibleChanged += (s, e) => FixCaptureButtonsText();
				}),
				new ButtonInfo(Resources.Main_CaptureToClipboard, (s, e) => CaptureToClipboard(), button => {
						btnCaptureToClipboard = button;
						btnCaptureToClipboard.AddBinding(c => c.Visible, Settings.Default, ds => ds.ShowCaptureToClipboardButton);
						btnCaptureToClipboard.VisibleChanged += (s, e) => commandsPanel.RepositionButtons();
						btnCaptureToClipboard.VisibleChanged += (s, e) => FixCaptureButtonsText();
				}),
				new ButtonInfo(Resources.Main_RotateRight, (s, e) => ApplicationController.RotateRight(), button => btnRotateRight = button),
				new ButtonInfo(Resources.Main_RotateLeft, (s, e) => ApplicationController.RotateLeft(), button => btnRotateLeft = button),
				new ButtonInfo(Resources.Main_UpdateAeAf, (s, e) => UpdateAeAf(), button => btnUpdateAeAf = button),
				new ButtonInfo(Resources.Main_CameraSettings, (s, e) => ToggleCameraSettings(), button => btnCameraSettings = button),
				new ButtonInfo(Resources.Main_ProcessingSettings, (s, e) => ShowProcessingSettings(), button => btnProcessingSettings = button),

				new ButtonInfo(Resources.Main_Profile, (s, e) => ShowSelectProfileMenu(), button => {
					// The profile button's visibility follows ShowProfileButton; its caption is
					// set by ShowProfileName.
					btnSelectProfile = button;
      				btnSelectProfile.AddBinding(c => c.Visible, Settings.Default, ds => ds.ShowProfileButton);
                	btnSelectProfile.VisibleChanged += (s, e) => commandsPanel.RepositionButtons();
				}),
                new ButtonInfo(Resources.Main_Close, (s, e) => CloseMainForm(), button => {
                    		// The close button goes through CloseMainForm, so it honours
                    		// HideToTray like a user close.
                    		btnClose = button;
                            btnClose.AddBinding(c => c.Visible, Settings.Default, ds => ds.ShowCloseButton);
                            btnClose.VisibleChanged += (s, e) => commandsPanel.RepositionButtons();
                })
			};

			return buttons;
		}

		/// <summary>
		/// Binds a button's visibility to a setting and repacks the panel when it changes.
		/// </summary>
		protected void ConfigureDynamicButton(CommandLink button, System.Linq.Expressions.Expression<Func<Settings, bool>> visibleSetting)
		{
			// Usable only after BuildButtons, since the change handler dereferences commandsPanel.
			button.AddBinding(c => c.Visible, Settings.Default, visibleSetting);
			button.VisibleChanged += (s, e) => commandsPanel.RepositionButtons();
		}

		private void ApplyTouchscreenInterface()
		{
			// Also reapplied whenever the TouchscreenInterface setting changes.
			commandsPanel.BorderedButtons = Settings.Default.TouchscreenInterface;
		}

		/// <summary>
		/// Only the TWAIN and file buttons are compared. If just one of them is visible it shows
		/// the generic Capture caption; if both are visible each shows its specific caption. A
		/// hidden button keeps its last caption.
		/// </summary>
		private void FixCaptureButtonsText()
		{
			// 2 buttons
			if (btnCaptureToTwain.Visible)
			{
				btnCaptureToTwain.HeaderText = btnCaptureToFile.Visible ? Resources.Main_CaptureToTwain : Resources.Main_Capture;
			}

			if (btnCaptureToFile.Visible)
			{
				btnCaptureToFile.HeaderText = btnCaptureToTwain.Visible ? Resources.Main_CaptureToFile : Resources.Main_Capture;
			}
		}

		private void ApplySettings()
		{
			// The stored location is clamped to non-negative coordinates, so a saved point of (-8,
			// -8) becomes (0, 0).
			if (!Settings.Default.MainFormLocation.IsEmpty)
			{
				Point location = Settings.Default.MainFormLocation;
				location.X = Math.Max(location.X, 0);
				location.Y = Math.Max(location.Y, 0);
				mainForm.Location = location;
			}
			// A stored size smaller than MinimumSize, which OnLoad sets, is ignored and the
			// current size is kept.
			Size size = Settings.Default.MainFormSize;
			if (!size.IsEmpty && size.Width >= mainForm.MinimumSize.Width && size.Height >= mainForm.MinimumSize.Height)
			{
				mainForm.Size = size;
			}
			// Restored after the bounds. StoreWindowProperties never saves Minimized, so the
			// window does not reopen minimized.
			mainForm.WindowState = Settings.Default.MainFormWindowState;

			// Does nothing if the stored mode already matches the current flag.
			SetCompactMode(Settings.Default.CompactMode);

			ApplicationController.ApplyRotationSettings();
		}

		private void ProfileChanged(string profileName)
		{
			// The profile's window and rotation settings are applied before its name is shown.
			ApplySettings();
			this.profileName = profileName;
			ShowProfileName(false);
		}

		/// <summary>
		/// With profileName "A" and isModified true the caption becomes the Main_Profile text, then
		/// ": A*". With an empty name only the Main_Profile text is shown and the flag is ignored.
		/// </summary>
		private void ShowProfileName(bool isModified)
		{
			if (string.IsNullOrEmpty(profileName))
			{
				btnSelectProfile.HeaderText = Resources.Main_Profile;
			}
			else
			{
				btnSelectProfile.HeaderText = string.Format("{0}: {1}", Resources.Main_Profile, profileName);
				if (isModified)
				{
					btnSelectProfile.HeaderText += '*';
				}
			}
		}

		private void CurrentProfileUpdated()
		{
			ShowProfileName(false);
		}

		private void ProfileSaving()
		{
			// Writes the current window geometry into Settings.Default and saves before the
			// profile is stored.
			SaveSettings();
		}

		private void ProfileModified()
		{
			ShowProfileName(true);
		}

		private void CurrentProfileReset()
		{
			// Cleared so the button drops back to the plain Profile caption.
			profileName = string.Empty;
			ShowProfileName(false);
		}

        private void OnLoad(object sender, EventArgs e)
        {
            // Let the live view surface set its size
            this.liveViewSurface.MinimumSize = new Size(320, 240);
            // The chrome around the surface. For example, a 800×600 form with a 640×480 surface
            // gives 160×120, and with the 320×240 surface minimum the form minimum becomes
            // 480×360.
            this.sizeWithoutPlayer = new Size(this.mainForm.Size.Width - this.liveViewSurface.Width, this.mainForm.Size.Height - this.liveViewSurface.Height);
            this.mainForm.MinimumSize = this.sizeWithoutPlayer + this.liveViewSurface.MinimumSize;

            ApplySettings();

            // Applies the current lock state once at load; changes after that arrive through the
            // subscriptions made in OnShown.
            LockedModeChanged(AuthService.LockedMode);
            LockOnExitChanged(AuthService.LockOnExit);

            // First access creates the info-bar updater.
            InfoBarUpdater.Value.Update();
        }

		private void OnShown(object sender, EventArgs e)
		{
			// A wait cursor and a loading indicator over the surface cover the setup; the finally
			// block removes them on every path.
			mainForm.UseWaitCursor = true;
			BusyIndicator.SetParent(liveViewSurface);
			BusyIndicator.Show(Resources.Main_Loading);

			AuthService.LockedModeChanged.Subscribe(LockedModeChanged);
			AuthService.LockOnExitChanged.Subscribe(LockOnExitChanged);

			try
			{
				// If a MarsException is thrown during the voice start, the subscriptions or the
				// worker configuration, an error is shown and OnShown returns. That skips the
				// update check, the camera connection and the camera-list subscriptions. Other
				// exception types propagate after the finally block.
				VoiceService.Start();

				// Preview events
				ApplicationController.PreviewStarted
					.ObserveOn(UIScheduler)
					.Subscribe(_ => { BusyIndicator.Close(); UIScheduler.Schedule(CaptureWhenRequested); });

				// Next frame event
				ApplicationController.NextPreviewFrame
					.ObserveOn(UIScheduler)
					.Subscribe(OnNextPreviewFrame);

				// Capture complete event
				ApplicationController.CaptureCompleted
					.ObserveOn(UIScheduler)
					.Subscribe(OnCaptureCompleted);

				// Connection events
				ApplicationController.CameraConnected
					.ObserveOn(UIScheduler)
					.Subscribe(CameraConnected);

				// Reconnect event
				ApplicationController.ReconnectRequested
					.ObserveOn(UIScheduler)
					.Subscribe(_ => ConnectToCamera(reconnect: true));

				// Capture event
				ApplicationController.ImageCaptureRequested
					.ObserveOn(UIScheduler)
					.Subscribe(_ => CaptureInCurrentMode());

				// Called after the preview, capture and connection streams are subscribed.
				ApplicationController.ConfigureWorker();
			}
			catch (MarsException ex)
			{
				// Logged in full, while the user sees only the generic fatal-error text.
				Log.Error(ex.ToString());
				MessagingService.Error(Resources.Main_FatalError);
				return;
			}
			finally
			{
				// Runs on both the normal and the early-return paths.
				BusyIndicator.Close();
				mainForm.ResetWaitCursor();
			}

			// Observable.Start schedules the update check on UIScheduler at once; no subscription
			// is needed for it to run.
			Observable.Start(() => UpdaterServiceFactory().CheckUpdate(true), UIScheduler);

			StatusService.Update(Resources.Status_NoCamera);

			// Without a reconnect flag, several cameras with no name match fall back to the first
			// one instead of asking the user.
			ConnectToCamera(reconnect: false);

			// The menu check mirrors the settings window. Visibility is saved only while a camera
			// is connected, so the close that follows a disconnect does not overwrite the stored
			// preference.
			cameraSettingsUIstate = CameraSettingsUI.FormVisible.Subscribe(
				visible => {
						miCameraSettings.Checked = visible;
						if (IsCameraConnected)
						{
							Settings.Default.CameraSettingsVisible = visible;
							Settings.Default.Save();
						}
				});

			// A camera becoming ready starts a connection only when none is connected; the filter
			// is evaluated on the UI scheduler.
			ApplicationController
				.CameraList
					.CameraReady
						.ObserveOn(UIScheduler)
							.Where(_ => !IsCameraConnected)
								.Subscribe(_ => ConnectToCamera(false));

			// One source feeds two subscriptions: supported cameras update the status line, and
			// unsupported ones raise an info message.
			IObservable<bool> cameraIsSupported = ApplicationController.CameraList.CameraFound.ObserveOn(UIScheduler);

			cameraIsSupported.Where(supported => supported)
				.Subscribe(_ => StatusService.Update(Resources.Main_CameraFound));

			cameraIsSupported.Where(supported => !supported)
				.Subscribe(_ => MessagingService.Info(Resources.Main_UnsupportedCameraConnected));

			// Derived presenters run their startup here, after all base wiring is done.
			Shown();
		}

		protected virtual void Shown()
		{}

		private void OnExitClick(object sender, EventArgs eventArgs)
		{
			ExitApplication();
		}

		private void ExitApplication()
		{
			// Set before closing so OnFormClosing skips the hide-to-tray path and the close
			// proceeds.
			appMode = ApplicationMode.Terminating;
			CloseMainForm();
		}

		private void CloseMainForm()
		{
			mainForm.Close();
		}

		private void OnFormClosing(object sender, FormClosingEventArgs e)
		{
			// A user close with HideToTray set is cancelled and turned into hiding, unless
			// shutdown is already under way.
			if (e.CloseReason == CloseReason.UserClosing &&
				Settings.Default.HideToTray &&
				appMode != ApplicationMode.Terminating)
			{
				e.Cancel = true;
				mainForm.TrayIcon.Visible = true;
				mainForm.Hide();
			}
			else
			{
				// Any close that goes through marks the presenter as terminating, which stops
				// OnTwainEnd from scheduling a mode change.
				appMode = ApplicationMode.Terminating;
			}
		}

		private void OnFormClosed(object sender, FormClosedEventArgs e)
		{
		    // Failures while disposing the subscription or stopping the controller are swallowed,
		    // so the exit handling and settings save still run.
		    try
		    {
                cameraSettingsUIstate?.Dispose();
                ApplicationController.Stop();
		    }
		    catch
		    {}

			AuthService.HandleApplicationExit();
			SaveSettings();
		}

		private void SaveSettings()
		{
			// Window properties are copied into Settings.Default first, so the save includes them.
			StoreWindowProperties();
			Settings.Default.Save();
		}

		private void OnRestoreClick(object sender, EventArgs e)
		{
			// Showing the form triggers OnFormVisibleChanged, which hides the tray icon and
			// resumes the preview.
			mainForm.Show();
		}

		private void OnFormVisibleChanged(object sender, EventArgs e)
		{
			// The tray icon is visible exactly while the form is hidden.
			mainForm.TrayIcon.Visible = !mainForm.Visible;

			if (!mainForm.Visible)
			{
				// Hiding in TWAIN mode tells the messenger the TWAIN window has closed, then the
				// preview is paused. Showing resumes it.
				if (IsTwainMode)
				{
					TwainMessenger.Instance.NotifyTwainClose();
				}

				ApplicationController.Pause();
			}
			else
			{
				ApplicationController.Resume();
			}

			// The camera settings window follows the main form's visibility.
			CameraSettingsUI.SetVisible(mainForm.Visible);
		}

		private void OnSizeChanged(object sender, EventArgs e)
		{
			SizeChanged();
		}
			
		protected virtual void SizeChanged()
		{
		}

		private void OnResizeBegin(object sender, EventArgs e)
		{
			// The preview is paused for the whole drag and resumed in OnResizeEnd.
			ApplicationController.Pause();

			ResizeBegin();
		}
			
		protected virtual void ResizeBegin()
		{
		}

		private void OnResize(object sender, EventArgs e)
		{
			Resizing();

			// The info bar is refreshed on every Resize step, not just at the end.
			InfoBarUpdater.Value.Update();
		}
			
		protected virtual void Resizing()
		{
		}

		private void OnResizeEnd(object sender, EventArgs e)
		{
			// Resumes the preview paused in OnResizeBegin, then lets the subclass react and stores
			// the new bounds.
			ApplicationController.Resume();

			ResizeEnd();

			StoreWindowProperties();
		}

		private void StoreWindowProperties()
		{
			// Bounds are stored only for a non-maximized window, so the restored normal size is
			// not replaced by the maximized one.
			if (mainForm.WindowState != FormWindowState.Maximized)
			{
				Settings.Default.MainFormLocation = mainForm.Location;
				Settings.Default.MainFormSize = mainForm.Size;
			}

			// Minimized is stored as Normal; Maximized and Normal are stored as they are.
			Settings.Default.MainFormWindowState = mainForm.WindowState == FormWindowState.Minimized ? FormWindowState.Normal : mainForm.WindowState;
		}

		protected virtual void ResizeEnd()
		{}

		/// <summary>
		/// Sets the live view surface size as percentage of actual preview frame size.
		/// </summary>
		/// <param name="scalePercents">Percent value of actual preview frame size. Value 100 means preview isn't scaled.</param>
		private void SetPreviewSize(int scalePercents)
		{
			// Integer percentages become a double factor: 50 gives 0.5 and 33 gives 0.33, not one
			// third.
			double factor = scalePercents / 100.0;
			Size newSize = ApplicationController.PreviewFrameSize.Scale(factor);
			PreviewSizeChanged(newSize);
		}

		private void PreviewSizeChanged(Size newSize)
		{
			// The window leaves the maximized state first, so the new size applies to a normal
			// window.
			if (mainForm.WindowState == FormWindowState.Maximized)
			{
				mainForm.WindowState = FormWindowState.Normal;
			}

			// The form size is the chrome plus the preview size; a 160×120 chrome with a 640×480
			// preview gives 800×600. MinimumSize still bounds the result.
			mainForm.Size = sizeWithoutPlayer + newSize;
		}

		public virtual void ToggleCameraSettings()
		{
			// The choice follows the menu check, which the FormVisible subscription also keeps in
			// step with the real window.
			if (!miCameraSettings.Checked)
			{
				CameraSettingsUI.Show();
				miCameraSettings.Checked = true;
			}
			else
			{
				CameraSettingsUI.Close();
				miCameraSettings.Checked = false;
			}
		}

		private void OnOptionsClick(object sender, EventArgs e)
		{
			// Detector options are reapplied only when the options dialog reports true.
			if (OptionsServiceFactory().Show())
			{
				ApplicationController.SetDetectorOptions();
			}
		}

		private void ShowProcessingSettings()
		{
			ImageProcessor.Configure();
		}

		public void SetCompactMode(bool isCompactMode)
		{
			// The flag starts as false, so an initial call with false returns at once, and the
			// menu checks keep the values set from Settings when the menu was built.
			if (this.isCompactMode == isCompactMode)
			{
				return;
			}

			this.isCompactMode = isCompactMode;

			miWindowMode.Checked = !isCompactMode;
			miCompactMode.Checked = isCompactMode;

			mainForm.SetCompactMode(isCompactMode);
           
			// These three buttons disappear in compact mode; the full menu is then reached through
			// a context menu on the live view, built from the same adapters.
			var ctrlsToHide = new[] { btnRotateLeft, btnRotateRight, btnProcessingSettings };

			if (isCompactMode)
			{
				commandsPanel.HideButtons(ctrlsToHide);

				liveViewSurface.ContextMenu =
					new ContextMenu(menuItems.Select(x => x.GetMenuItem()).ToArray());
			}
			else
			{
				commandsPanel.ShowButtons(ctrlsToHide);
				liveViewSurface.ContextMenu = null;
			}

			// Settings are written only when the stored value differs, which avoids a save when
			// ApplySettings replays the stored mode.
			if (Settings.Default.CompactMode != isCompactMode)
			{
				Settings.Default.CompactMode = isCompactMode;
				Settings.Default.Save();
			}
		}

		private void NewProfile()
		{
			ProfilesUI.NewProfile();
		}

		private void ShowSelectProfileMenu()
		{
			Point p = btnSelectProfile.Location;
			// The menu is placed at the button's Location plus its Height, just under its bottom
			// edge, in the same coordinates as Location.
			Point menuLocation = new Point(p.X, p.Y + btnSelectProfile.Height);
			ProfilesUI.ShowSelectProfileMenu(menuLocation);
		}

		private void UpdateProfile()
		{
			ProfilesUI.ShowUpdateProfile();
		}

		private void ShowProfileManager()
		{
			ProfilesUI.ShowManager();
		}

		private void ChangePassword()
		{
			AuthService.ChangePassword();
		}

		private void ToggleLockedMode()
		{
			AuthService.ToggleLockedMode();
		}

		protected virtual void LockedModeChanged(bool value)
		{
			// The lock disables the admin, options and processing items and the processing button.
			// UpdateInterface then recomputes the camera controls, whose rotation items also
			// depend on the lock.
			mainForm.SetLocked(value);
			
			// The same item switches between Block and Unblock text according to the lock state.
			miAdminLockSettings.SetText(value ? Resources.Main_UnblockParameters : Resources.Main_BlockParameters);

			miAdminPassword.Enabled = !value;
			miLockOnExit.Enabled = !value;
			miNewProfile.Enabled = !value;
			miUpdateProfile.Enabled = !value;
			miProfileManager.Enabled = !value;
			miOptions.Enabled = !value;
			miProcessingSettings.Enabled = !value;

			btnProcessingSettings.Enabled = !value;

			// Runs after the menu changes; UpdateInterface keeps options and processing off while locked.
			UpdateInterface();

			// Set last, so the image processor's lock matches the menus.
			ImageProcessor.LockedMode = value;
		}

		private void ToggleLockOnExit()
		{
			AuthService.ToggleLockOnExit();
		}

		private void LockOnExitChanged(bool lockOnExit)
		{
			miLockOnExit.Checked = lockOnExit;
		}

		private void SelectCamera()
		{
			ICameraInfo selectedCamera;

			// The dialog is disposed on leaving the using block, so the selection is copied out
			// first. Cancel returns without connecting.
			using (var form = new CameraSelectForm())
			{
				form.SetCameras(ApplicationController.CameraList.Get(), ApplicationController.CurrentCameraID);
				if (form.ShowDialog() != DialogResult.OK)
				{
					return;
				}

				selectedCamera = form.SelectedCameraInfo;
			}
			
			// An OK with nothing selected also leaves the current connection alone.
			if (selectedCamera == null)
			{
				return;
			}

			ConnectToCamera(selectedCamera);
		}

		protected void UpdateInterface()
		{
			UpdateInterface(true);
		}

		protected void UpdateInterface(bool enable)
		{
			// enable false turns off every control handled here, which is what CommandStarted uses
			// while a capture runs. Camera controls additionally need a connected camera.
			bool cameraConnected = enable && IsCameraConnected;

			// TWAIN capture also requires TWAIN mode, so in standalone mode only the file and
			// clipboard captures can be enabled.
			btnCaptureToTwain.Enabled = miCaptureToTwain.Enabled = cameraConnected && IsTwainMode;
			btnCaptureToFile.Enabled = miCaptureToFile.Enabled = cameraConnected;
			btnCaptureToClipboard.Enabled = miCaptureToClipboard.Enabled = cameraConnected;
            

			// Rotation needs both a camera and unlocked settings.
			btnRotateRight.Enabled = miRotateRight.Enabled = cameraConnected && !AuthService.LockedMode;
			btnRotateLeft.Enabled = miRotateLeft.Enabled = cameraConnected && !AuthService.LockedMode;
			miRotationReset.Enabled = cameraConnected && !AuthService.LockedMode;

			btnUpdateAeAf.Enabled = miUpdateAeAf.Enabled = cameraConnected;
			btnCameraSettings.Enabled = miCameraSettings.Enabled = cameraConnected;

			// Controls that do not use the camera depend only on enable, with options and
			// processing also needing the settings unlocked.
			btnSelectProfile.Enabled = enable;
			// Options and processing also require the settings to be unlocked.
			btnProcessingSettings.Enabled = miProcessingSettings.Enabled = enable && !AuthService.LockedMode;
			miSelectCamera.Enabled = enable;
			miOptions.Enabled = enable && !AuthService.LockedMode;
			miWindowMode.Enabled = miCompactMode.Enabled = enable;

			// The subclass adjusts its own controls after the base state is set, receiving the
			// combined camera flag.
			UpdateInterfaceInternal(enable, cameraConnected);

			InfoBarUpdater.Value.Update();
			// The camera settings window is locked whenever camera operations are off, including
			// during a command.
			CameraSettingsUI.SetLocked(!cameraConnected);
		}

		protected abstract void UpdateInterfaceInternal(bool enable, bool allowCameraOperations);

		private void ConnectToCamera(bool reconnect)
		{
			// With no cameras, only the interface is refreshed, so the camera controls end up
			// disabled.
			ReadOnlyCollection<ICameraInfo> cameras = ApplicationController.CameraList.Get();
			if (cameras.Count == 0)
			{
				UpdateInterface();
				return;
			}

			ICameraInfo selectedCamera = null;

			// With a single camera, that camera is used. With several, the one whose InternalName
			// equals the saved CameraName is chosen. With no match, a reconnect opens the
			// selection dialog and an ordinary connect takes the first camera; for example,
			// cameras "a" and "b" with the saved name "c" connect to "a" at startup.
			if (cameras.Count > 1)
			{
				string currentName = Settings.Default.CameraName;
				selectedCamera = cameras.FirstOrDefault(ci => ci.InternalName == currentName);

				if (selectedCamera == null)
				{
					if (reconnect)
					{
						SelectCamera();
						return;
					}
				}
			}

			ConnectToCamera(selectedCamera ?? cameras.First());
		}

		private void ConnectToCamera(ICameraInfo camera)
		{
			// The result arrives later through the CameraConnected stream, not as a return value.
			ApplicationController.ConnectCamera(camera);
		}

		protected virtual void CameraConnected(bool connected)
		{
			// The interface is refreshed for either outcome before the busy indicator changes.
			UpdateInterface();

			if (connected)
			{
				// The initializing indicator stays up until the PreviewStarted subscription closes
				// it.
				BusyIndicator.Show(Resources.Main_InitializingCamera);
			}
			else
			{
				BusyIndicator.Close();
				// The last frame is cleared so a disconnected camera does not leave a stale image,
				// and the settings window is closed.
				liveViewSurface.Image = null;
				CameraSettingsUI.Close();
			}
		}

		protected void ReconnectCamera()
		{
			// After the worker is stopped, try to reconnect to the camera
			ApplicationController.CameraConnected
					.ObserveOn(UIScheduler)
						.Where(connected => !connected)
							.Take(1)
						.Subscribe(_ => ConnectToCamera(reconnect: true));

			ApplicationController.Stop();
		}

		private void OnNextPreviewFrame(Bitmap frame)
		{
			// Frames arrive already observed on UIScheduler, so assigning to the surface happens
			// on the UI thread.
			liveViewSurface.Image = frame;
		}

		public virtual void UpdateAeAf()
		{
			try
			{
				// Everything is disabled during the call, and the finally block re-enables it even
				// when the controller throws.
				UpdateInterface(false);
				ApplicationController.UpdateAeAf();
			}
			finally
			{
				UpdateInterface(true);
			}
		}

		public bool IsUpdateAeAfEnabled
		{
			get
			{
				// Mirrors the button's state, which UpdateInterface keeps equal to the menu
				// item's.
				return btnUpdateAeAf.Enabled;
			}
		}

		public void CaptureToFile()
		{
			// The menu item's Enabled state is the gate, so shortcut presses and external calls
			// are ignored while a command runs or no camera is connected.
			if (!IsCaptureToFileEnabled)
			{
				return;
			}

			CaptureImage(FileCaptureDestination);
		}

		public bool IsCaptureToFileEnabled
		{
			get
			{
				return miCaptureToFile.Enabled;
			}
		}

		public void CaptureToTwain()
		{
            // Besides a camera, TWAIN capture also needs TWAIN mode, through the same enabled
            // state.
            if (!IsCaptureToTwainEnabled)
			{
				return;
			}

			CaptureImage(TwainCaptureDestination);
		}

		public bool IsCaptureToTwainEnabled
		{
			get
			{
				return miCaptureToTwain.Enabled;
			}
		}

		public void CaptureToClipboard()
		{
			// Uses the same enabled-state gate as the other capture commands.
			if (!miCaptureToClipboard.Enabled)
			{
				return;
			}

			CaptureImage(ClipboardCaptureDestination);
		}

		private void CaptureInCurrentMode()
		{
			// A requested capture goes to TWAIN in TWAIN mode and to a file otherwise; the
			// clipboard is never chosen here.
			if (IsTwainMode)
			{
				CaptureToTwain();
			}
			else
			{
				CaptureToFile();
			}
		}

		private void CaptureImage(ICaptureDestination destination)
		{

            // Starts as true so that an exception from the controller still re-enables the
            // interface in the finally block.
            bool imageCaptured = true;

			try
			{
				// Disables the interface and starts the voice informant before the busy indicator
				// and the capture.
				CommandStarted();
				BusyIndicator.Show(Resources.Main_Capturing);
				imageCaptured = ApplicationController.CaptureImage(destination);
			}
			finally
			{
				// When the controller returns false, the interface stays disabled and
				// CommandCompleted is left to OnCaptureCompleted, which runs when CaptureCompleted
				// fires.
				if (imageCaptured)
				{
					CommandCompleted();
				}
			}
		}

        private void OnCaptureCompleted(CaptureResult result)
		{
			// Closes the capturing indicator and re-enables the interface before deciding whether
			// to close.
			BusyIndicator.Close();

			CommandCompleted();

            // The && binds tighter than ||: the window closes on a successful capture with
            // CloseOnCapture set, or on CloseApp whatever the setting. A failed capture with
            // CloseOnCapture set keeps it open.
            if (Settings.Default.CloseOnCapture && result.IsSuccessful() ||
				result == CaptureResult.CloseApp)
			{
				CloseMainForm();
			}
		}

		private void CommandStarted()
		{
			// Disabling happens before the informant starts, so no second command can be started
			// while this one runs.
			UpdateInterface(false);

			VoiceService.RunInformant();
		}

		private void CommandCompleted()
		{
			// The status line is cleared and the informant reset before the controls are
			// re-enabled.
			StatusService.Update(string.Empty);

			VoiceService.ResetInformant();
			UpdateInterface(true);
		}

		public void SetOverlay(DrawOverlay overlay)
		{
			// Entry point used by the OverlayController, which was created with this presenter, to
			// draw grids and crosshairs on the live view.
			liveViewSurface.SetOverlay(overlay);
		}
	}
}
