/*
 * Builds the tray icon and its menu, creates each WPF page once and swaps it into the single
 * WelcomeWindow, and reacts to VPNConnectionWrapper state changes by updating the tray,
 * kill-switch blocking, split tunneling and the ping timer. Start must run first: it prepares the
 * certificate, drivers and tap adapter, creates the connection, attaches the state, sign-in and
 * failed-sign-in handlers, shows the welcome window and then signs in on a background task. After
 * sign-in, AfterFirstDataFetch waits for both the server list and the user data before it shows
 * the connect page, checks for updates and starts a five-minute server refresh. Shared flags such
 * as autoconnectinprogress and ServerRefreshOngoing are read and written from the UI thread, timer
 * callbacks and Task.Run workers, with UI work sent through Application.Current.Dispatcher.
 * Choosing a server from the main or the mini location list may disconnect and reconnect to switch
 * servers.
 */
using ValraTo.Commands;
using ValraTo.CustomControls;
using ValraTo.HelpersAndExtensions;
using ValraTo.Models;
using ValraTo.Networking;
using ValraTo.Resources;
using ValraTo.VPN;
using ValraTo.ViewModels;
using ValraTo.Views;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Net.NetworkInformation;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ValraTo
{
    class AppCoordinator
    {
        /// <summary>
        /// The tray icon is static and shared with the rest of the app. configureContextMenu
        /// replaces its ContextMenu, and later code finds entries either by Tag ("connect") or by
        /// position, with index 0 taken to be the Show/Hide entry.
        /// </summary>
        public static System.Windows.Forms.NotifyIcon trayIcon = new System.Windows.Forms.NotifyIcon();
        /// <summary>
        /// The one main window. The first ShowWelcomeView call creates it, and every Show*View
        /// method swaps its Content instead of opening new windows, so those methods need it to
        /// exist.
        /// </summary>
        public static WelcomeWindow welcomeWindow;
        /// <summary>
        /// Each page is appended once, when its Show method first creates it; the welcome window
        /// itself is not added.
        /// </summary>
        public static List<Page> currentPages = new List<Page>();
        /// <summary>
        /// Gate for BlockInternetUntilUserOk. While it is false, further unexpected drops do not
        /// show another kill-switch notice. UnblockInternetOnUserOk sets it back to true.
        /// </summary>
        private bool cantempblock = true;

        /// <summary>
        /// Each page field stays null until its Show method first runs. From then on the same page
        /// and view model are reused, so their event subscriptions are made only once per page.
        /// </summary>
        private LoginPage loginView;
        private ConnectPage connectView;
        private SelectLocationPage locationView;
        private SettingsPage settingsView;
        private GeneralSettingsPage generalSettingsView;
        private AccountPage accountView;
        private AboutPage aboutView;
        private ChangePasswordPage changePasswordView;
        private SupportRequestPage supportRequestView;
        private ToolsPage toolsView;
        private IPCheckPage ipcheckView;
        private SplitTunnelingPage splitTunnelingView;
        private ConnectionSettingsPage connectionSettingsView;
        private ProtocolPage protocolPageView;
        /// <summary>
        /// Built on the first left click on the tray icon while the user is signed in and the main
        /// window is hidden; it shares the connect page's view model.
        /// </summary>
        private MiniView miniView;
        /// <summary>
        /// Static, and created on the first location click in the mini view.
        /// ShowConnectionProtocolView refreshes it only when the main location page has not been
        /// created.
        /// </summary>
        public static MiniSelectLocationPage miniLocationPage;

        /// <summary>
        /// Created in Start. Tray handlers, timers and page callbacks dereference it, so none of
        /// them may run before Start.
        /// </summary>
        private VPNConnectionWrapper connection;
        /// <summary>
        /// Target of AlertPopup and of the state handler's alerts. ShowSettingsView,
        /// ShowGeneralSettingsView, ShowToolsView and ShowIPCheckView change the window content
        /// without updating it, so alerts raised while those pages are shown go to the page that
        /// was current before.
        /// </summary>
        private static Object currentPage;

        /// <summary>
        /// Five-minute server-list refresh, created after the first successful data fetch and
        /// disposed in Exit.
        /// </summary>
        private Timer serverRefreshTimer;
        /// <summary>
        /// Runs ServerPing every 60 seconds while connected. StartPing creates it and StopPing
        /// disposes it.
        /// </summary>
        private Timer serverPingTimer;
        /// <summary>
        /// True from the moment the split-tunnel driver is turned on after Connected until it is
        /// turned off after Disconnected, so each step happens once per connection. The
        /// split-tunneling page also reloads the driver config only while this is true.
        /// </summary>
        private bool issplittunnel = false;
        /// <summary>
        /// The same once-per-connection guard, here for NetworkAdaptersHandler monitoring.
        /// </summary>
        private bool ismonitoring = false;
        /// <summary>
        /// Keeps AfterFirstDataFetch from stacking a second problem popup; each popup button clears
        /// it.
        /// </summary>
        private bool afterLoginProblemPopupUp = false;
        /// <summary>
        /// True while the tray mini view is shown. While it is set, retry text and the
        /// failed-connection prompt are skipped.
        /// </summary>
        private static bool miniViewActive = false;
        /// <summary>
        /// Set only after the server list and the user data arrive. The tray click needs it to open
        /// the mini view, and the About page uses it to decide where Back goes.
        /// </summary>
        private bool isUserSignedIn = false;
        /// <summary>
        /// Set just before a deliberate hide or shutdown so the visibility handler skips the
        /// "minimized to tray" balloon. That handler clears it after each hide.
        /// </summary>
        public static bool skipBalloon = false;

        /// <summary>
        /// False while the exit prompt is open, so a second close request does not open another
        /// dialog. The dialog's closing callback sets it back.
        /// </summary>
        private bool canshowprompt = true;
        /// <summary>
        /// The same guard for the prompt shown when a server is chosen during Connecting or
        /// Connected.
        /// </summary>
        private bool canshowconnectprompt = true;
        /// <summary>
        /// Counts server-list results that came back empty after sign-in. The fourth empty result
        /// ends in a shutdown alert instead of another request.
        /// </summary>
        private int ServerFetchCount = 0;
        /// <summary>
        /// Keeps timer ticks from starting a new refresh while one is still waiting for a non-empty
        /// list; ServerListFetch clears it.
        /// </summary>
        private bool ServerRefreshOngoing = false;
        /// <summary>
        /// Written by the UserRelatedFetched handler set up at sign-in. AfterFirstDataFetch polls
        /// userDataFetched, then reads userDataOk to choose between the connect page and a problem
        /// popup.
        /// </summary>
        private bool userDataFetched = false;
        private bool userDataOk = false;
        /// <summary>
        /// True while a disconnect-then-reconnect server switch runs, and both server-select
        /// handlers ignore new choices while it is set. Connected clears it, and so does any
        /// Disconnected that the switch did not ask for.
        /// </summary>
        private bool autoconnectinprogress = false;
        /// <summary>
        /// Marks that the next Disconnected is the one a server switch asked for. The Disconnected
        /// branch of the state handler consumes it and leaves autoconnectinprogress set, so the
        /// switch can go on to reconnect.
        /// </summary>
        private bool autoconnectwaitingfordisconnect = false;

        /// <summary>
        /// Static, so lambdas, static members and other classes can all log through one call; it
        /// only forwards to Log.Add.
        /// </summary>
        public static void DebugOutput(string msg)
        {
            Log.Add(msg);
        }

        /// <summary>
        /// Arguments are passed on to ShowAlert in that method's own order: message, showLink, then
        /// the two callbacks and the texts. With no current page the alert is dropped and neither
        /// callback runs.
        /// </summary>
        public static void AlertPopup(string msg, Action submitted = null, Action cancelled = null, bool showLink = false, string OKText = "OK", string CancelText = "Cancel", bool showCancel = false, bool showIcon = true)
        {
            //// show alert popup on top of current page (page needs to have an actual tag)
            if (currentPage != null)
            {
                currentPage.ShowAlert(msg, showLink, submitted, cancelled, OKText, CancelText, showCancel, showIcon);
            }
        }

        /// <summary>
        /// Wired as both the OK and the Cancel callback of the kill-switch notice, so dismissing
        /// the notice either way lifts the block and re-arms it for the next drop.
        /// </summary>
        private void UnblockInternetOnUserOk()
        {
            WFPWrapper.UnblockInternet();
            cantempblock = true; //this will allow the blocking to show prompt next time it happens so user can easily reblock for kill switch
        }

        /// <summary>
        /// Called from the Disconnected branch of the state handler after an unexpected drop. The
        /// block and the alert are posted to the UI dispatcher because ShowAlert touches UI, and
        /// the internet stays blocked until the user dismisses the notice.
        /// </summary>
        private void BlockInternetUntilUserOk()
        {
            //// tell the drivers to block internet and tell user to connect immediately
            if (cantempblock == true)
            {
                // Cleared before dispatching, so Disconnected events that arrive before the user
                // responds do not queue more blocks or notices.
                cantempblock = false;
                Application.Current.Dispatcher.Invoke(new System.Action(() =>
                {
                    WFPWrapper.BlockInternet();
                    currentPage.ShowAlert(StaticStrings.KILL_SWITCH_NOTICE, false, UnblockInternetOnUserOk, UnblockInternetOnUserOk, "Ok", "Cancel");
                }), System.Windows.Threading.DispatcherPriority.Background);
            }
        }

        /// <summary>
        /// Only writes the startup banner; all setup happens in Start.
        /// </summary>
        public AppCoordinator()
        {
            //// Write to application log
            Log.Add("**********************************************************************************");
            // The architecture text has two parts: "Arm64 " or "Intel ", then " x64" or " x86". A
            // 64-bit Intel machine therefore logs "Intel  x64", with two spaces.
            Log.Add("*****************************  Startup: " + App.GetVersionString() + " (" + App.getWindowsEdition() + "; " + (App.isARM64() ? "Arm64 " : "Intel ") + (App.is64bits()?" x64":" x86") + ")");
            Log.Add("**********************************************************************************"); // To file
        }

        /// <summary>
        /// Rebuilds the tray menu with Connect and Settings inserted before the item at original
        /// index 2. Starting from the menu configureContextMenu builds (Show/Hide, separator,
        /// About, Exit), the result is Show/Hide, separator, Connect, Settings, About, Exit.
        /// Earlier Connect and Settings entries are filtered out, so a second call gives the same
        /// layout. A menu with fewer than three items never reaches index 2 and gets neither entry.
        /// </summary>
        public void addConnectedTrayMenuEntries()
        {
            try
            {
                // New items are created on every call. The Connect entry is found later by its
                // Tag, because updateTrayMenu changes its text.
                System.Windows.Forms.MenuItem connect = new System.Windows.Forms.MenuItem();
                connect.Text = StaticStrings.TRAY_MENU_CONNECT;
                connect.Tag = "connect";
                connect.Click += new System.EventHandler(connectMenuItem_Click);

                System.Windows.Forms.MenuItem settings = new System.Windows.Forms.MenuItem();
                settings.Text = StaticStrings.TRAY_MENU_SETTINGS;
                settings.Click += new EventHandler(settingsMenuItem_Click);


                // i counts every original item, including the ones being filtered out, so the
                // original order fixes the insertion point.
                Byte i = 0;
                System.Collections.Generic.List<System.Windows.Forms.MenuItem> newentries = new System.Collections.Generic.List<System.Windows.Forms.MenuItem>();
                foreach (System.Windows.Forms.MenuItem item in trayIcon.ContextMenu.MenuItems)
                {
                    if (i==2) {
                        newentries.Add(connect);
                        newentries.Add(settings);
                    }
                    // Settings is matched by its text and Connect by its Tag, since the Connect
                    // text changes with the connection state (connect, disconnect, cancel).
                    if (item.Text != StaticStrings.TRAY_MENU_SETTINGS && (String)item.Tag != "connect") newentries.Add(item);
                    i++;
                }

                // Clearing and re-adding replaces the whole item set at once, instead of inserting
                // in place while the collection is being enumerated.
                trayIcon.ContextMenu.MenuItems.Clear();
                trayIcon.ContextMenu.MenuItems.AddRange(newentries.ToArray());
            }
            catch (Exception ex)
            {
                DebugOutput("Exception addConnectedTrayMenuEntries: " + ex.Message);
            }
        }

        /// <summary>
        /// Undoes addConnectedTrayMenuEntries after sign-out with the same text and Tag filter,
        /// leaving the other entries in their order.
        /// </summary>
        public void removeConnectedTrayMenuEntries()
        {
            try
            {
                List<System.Windows.Forms.MenuItem> newentries = new List<System.Windows.Forms.MenuItem>();
                foreach (System.Windows.Forms.MenuItem item in trayIcon.ContextMenu.MenuItems)
                {
                    if (item.Text != StaticStrings.TRAY_MENU_SETTINGS && (String)item.Tag != "connect") newentries.Add(item);
                }
                trayIcon.ContextMenu.MenuItems.Clear();
                trayIcon.ContextMenu.MenuItems.AddRange(newentries.ToArray());
            }
            catch (Exception ex)
            {
                DebugOutput("Exception removeConnectedTrayMenuEntries: " + ex.Message);
            }
        }

        /// <summary>
        /// Builds a fresh tray menu, sets the disconnected icon, shows the icon and attaches the
        /// Click and DoubleClick handlers. Start calls it before sign-in, so only Show/Hide, About
        /// and Exit exist until addConnectedTrayMenuEntries runs. Failures are logged and stop the
        /// setup at the failing step.
        /// </summary>
        public void configureContextMenu()
        {
            //// Context menu: Show/Hide, About & Exit

            try
            {
                System.Windows.Forms.ContextMenu trayMenu = new System.Windows.Forms.ContextMenu();

                System.Windows.Forms.MenuItem showHideMenuItem = new System.Windows.Forms.MenuItem();
                System.Windows.Forms.MenuItem exitMenuItem = new System.Windows.Forms.MenuItem();
                System.Windows.Forms.MenuItem aboutMenuItem = new System.Windows.Forms.MenuItem();

                // The order matters: MinimizeApp and RestoreApp relabel index 0, and
                // addConnectedTrayMenuEntries inserts at index 2, before About.
                trayMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] { showHideMenuItem, new System.Windows.Forms.MenuItem("-"), aboutMenuItem, exitMenuItem });

                showHideMenuItem.Text = StaticStrings.TRAY_MENU_MINIMIZE;
                showHideMenuItem.Tag = "showhide";
                showHideMenuItem.Click += new System.EventHandler(showHideMenuItem_Click);

                aboutMenuItem.Text = "About";
                aboutMenuItem.Tag = "about";
                aboutMenuItem.Click += new System.EventHandler(About_Click);

                exitMenuItem.Text = StaticStrings.TRAY_MENU_EXIT;
                exitMenuItem.Tag = "quit";
                exitMenuItem.Click += new System.EventHandler(quitMenuItem_Click);

                trayIcon.ContextMenu = trayMenu;

                // The icon comes from a WPF pack URI resource built into the app; updateTrayMenu
                // swaps icons the same way.
                Stream iconStream = Application.GetResourceStream(new Uri("pack://application:,,,/Images/Application/icon_disconnected.ico")).Stream;
                trayIcon.Icon = new System.Drawing.Icon(iconStream);

                trayIcon.Visible = true;

                trayIcon.Click += new EventHandler(trayIcon_Click);
                trayIcon.DoubleClick += new EventHandler(trayIcon_DoubleClick);
            }
            catch (Exception ex)
            {
                DebugOutput("Exception configureContextMenu: " + ex.Message);
            }
        }

        /// <summary>
        /// Updates the text and visibility of the TrayContextMenu script.
        /// </summary>
        private void updateTrayMenu(ConnectionStates state)
        {
            // Connecting only relabels the Connect entry as a cancel action and keeps the current
            // icon. Connected sets the connected icon and the Disconnect label. Every other state,
            // Disconnected and Error included, restores the disconnected icon and the Connect
            // label. The entry is found by Tag, so while signed out only the icon changes.
            try
            {
                switch (state)
                {
                    case ConnectionStates.Connecting:
                        foreach (System.Windows.Forms.MenuItem item in trayIcon.ContextMenu.MenuItems)
                        {
                            if ((string)item.Tag == "connect")
                            {
                                item.Text = StaticStrings.TRAY_MENU_CANCEL_CONNECTION;
                                break;
                            }
                        }
                        break;
                    case ConnectionStates.Connected:
                        Stream connectedIconStream = Application.GetResourceStream(new Uri("pack://application:,,,/Images/Application/icon.ico")).Stream;
                        trayIcon.Icon = new System.Drawing.Icon(connectedIconStream);

                        foreach (System.Windows.Forms.MenuItem item in trayIcon.ContextMenu.MenuItems)
                        {
                            if ((string)item.Tag == "connect")
                            {
                                item.Text = StaticStrings.TRAY_MENU_DISCONNECT;
                                break;
                            }
                        }
                        break;
                    default:
                        Stream iconStream = Application.GetResourceStream(new Uri("pack://application:,,,/Images/Application/icon_disconnected.ico")).Stream;
                        trayIcon.Icon = new System.Drawing.Icon(iconStream);

                        foreach (System.Windows.Forms.MenuItem item in trayIcon.ContextMenu.MenuItems)
                        {
                            if ((string)item.Tag == "connect")
                            {
                                item.Text = StaticStrings.TRAY_MENU_CONNECT;
                                break;
                            }
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                DebugOutput("Exception updateTrayMenu: " + ex.Message);
            }
        }

        /// <summary>
        /// A left click toggles the compact mini view when the main window is hidden and the user
        /// is signed in; otherwise it does nothing. The mini view and its location page are built
        /// on first use, and the handlers attached here mirror those of the main connect and
        /// location pages.
        /// </summary>
        private void trayIcon_Click(object sender, EventArgs e)
        {
            // Right clicks return here and are left to the context menu.
            if (((System.Windows.Forms.MouseEventArgs)e).Button != System.Windows.Forms.MouseButtons.Left) return;
            try
            {
                // Pauses the calling thread for 250 ms before acting; an interruption is ignored.
                System.Threading.Thread.Sleep(250);
            }
            catch { }

            try
            {
                // connectView exists once isUserSignedIn is true, because AfterFirstDataFetch
                // shows the connect page before it sets the flag, and the mini view needs that
                // page's view model.
                if (!welcomeWindow.IsVisible && isUserSignedIn)
                {
                    if (miniView == null)
                    {
                        miniView = new MiniView();
                        // Sharing the connect page's view model keeps the selected server and the
                        // connection state the same in both views.
                        miniView.DataContext = connectView.DataContext;
                        miniView.OnSettingsClicked += () => { RestoreApp(); ShowSettingsView(); };
                        miniView.OnLocationClicked += () =>
                        {
                            // Built lazily with its own SelectLocationViewModel; the second
                            // argument is null here, while the main location page passes itself.
                            if (miniLocationPage == null)
                            {
                                miniLocationPage = new MiniSelectLocationPage();
                                var viewModel = new SelectLocationViewModel(miniLocationPage.locationsListing, null);
                                miniLocationPage.DataContext = viewModel;
                                // Back returns the mini window to its main grid instead of closing
                                // it.
                                miniLocationPage.OnBackClicked += () => { miniView.Content = miniView.contentGrid; };
                                miniLocationPage.OnSelectionChange += viewModel.SelectedServerChanged;
                                miniLocationPage.OnOptionsClick += viewModel.OptionsClicked;
                                // Keeps the mini list current whenever DataFetch reports new
                                // servers.
                                DataFetch.ServersUpdated += viewModel.ReceiveServerUpdate;
                                // After a list refresh the connect view model re-raises
                                // SelectedServer, so bindings in both views pick up the refreshed
                                // server object.
                                viewModel.OnServerListRefresh += () =>
                                {
                                    Application.Current.Dispatcher.Invoke(new System.Action(() =>
                                    {
                                        ((ConnectPageViewModel)this.connectView.DataContext).OnPropertyChanged("SelectedServer");
                                    }), System.Windows.Threading.DispatcherPriority.Background);
                                };
                                // Acts only while the mini view is visible. Both lists are cleared
                                // and the main list marks the new server. If the server differs
                                // from the current one and no switch is running, it becomes
                                // current, and then either an auto-connect starts or the server is
                                // only selected and the mini view returns to its main grid. Unlike
                                // the main location page, this handler shows no prompt.
                                viewModel.OnServerSelect += server =>
                                {
                                    try
                                    {
                                        if (miniView.IsVisible)
                                        {
                                            if (this.connectView != null)
                                            {
                                                if (miniLocationPage != null) miniLocationPage.DeselectAll();
                                                if (this.locationView != null)
                                                {
                                                    this.locationView.DeselectAll();
                                                    this.locationView.MarkServersSelected(server.ID);
                                                }

                                                // Choosing the current server again, or any server
                                                // while a switch is running, changes nothing.
                                                if (SettingsHelper.CurrentServer != server && !autoconnectinprogress)
                                                {
                                                    SettingsHelper.CurrentServer = server;
                                                    if (SettingsHelper.AutoConnectOnServerSelect)
                                                    {
                                                        ((ConnectPageViewModel)this.connectView.DataContext).SelectedServer = server;
                                                        miniView.Content = miniView.contentGrid;
                                                        AppCoordinator.DebugOutput("Auto Connecting on server changed");
                                                        // From Disconnected a single ConnectPressed call
                                                        // starts the connection, posted through a pool task
                                                        // to the dispatcher.
                                                        if (connection.ConnectionState == ConnectionStates.Disconnected)
                                                        {
                                                            Task.Run(() =>
                                                            {
                                                                Application.Current.Dispatcher.Invoke(new System.Action(() =>
                                                                {
                                                                    AppCoordinator.DebugOutput("Connecting to server with current state " + connection.ConnectionState.ToString());
                                                                    ((ConnectPageViewModel)this.connectView.DataContext).ConnectPressed(true);
                                                                }), System.Windows.Threading.DispatcherPriority.Background);
                                                            });
                                                        }
                                                        else if (connection.ConnectionState != ConnectionStates.Error)
                                                        {
                                                            // Switch while connected or connecting: the first
                                                            // ConnectPressed disconnects, and the worker polls
                                                            // every 100 ms until the state is Disconnected and
                                                            // inConnect is false. The second ConnectPressed then
                                                            // connects to the new server and clears
                                                            // autoconnectinprogress. Trace: Connected, first
                                                            // press, Disconnected (the handler clears the
                                                            // waiting flag and keeps the switch running), second
                                                            // press, Connected (the handler clears
                                                            // autoconnectinprogress).
                                                            Task.Run(() =>
                                                            {
                                                                Application.Current.Dispatcher.Invoke(new System.Action(() =>
                                                                {
                                                                    autoconnectinprogress = true;
                                                                    // Both flags are set before the disconnect, so the
                                                                    // state handler's Disconnected branch knows this
                                                                    // drop is part of the switch.
                                                                    autoconnectwaitingfordisconnect = true;
                                                                    AppCoordinator.DebugOutput("Disconnecting before connect");
                                                                    ((ConnectPageViewModel)this.connectView.DataContext).ConnectPressed(true);
                                                                }), System.Windows.Threading.DispatcherPriority.Background);
                                                                while (connection.ConnectionState != ConnectionStates.Disconnected)
                                                                {
                                                                    Thread.Sleep(100);
                                                                }
                                                                // Also waits for inConnect to go false, so the
                                                                // second press starts from an idle connection.
                                                                while (connection.inConnect)
                                                                {
                                                                    Thread.Sleep(100);
                                                                }
                                                                // The second press goes back to the UI thread, since
                                                                // ConnectPressed drives bound view-model state.
                                                                Application.Current.Dispatcher.Invoke(new System.Action(() =>
                                                                {
                                                                    AppCoordinator.DebugOutput("Connecting to server with current state " + connection.ConnectionState.ToString());
                                                                    ((ConnectPageViewModel)this.connectView.DataContext).ConnectPressed(true);
                                                                    autoconnectinprogress = false;
                                                                }), System.Windows.Threading.DispatcherPriority.Background);
                                                            });
                                                        }
                                                    }
                                                    else
                                                    {
                                                        ((ConnectPageViewModel)this.connectView.DataContext).SelectedServer = server;
                                                        miniView.Content = miniView.contentGrid;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // Without a connect page, only the stored current
                                                // server changes.
                                                SettingsHelper.CurrentServer = server;
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        AppCoordinator.DebugOutput("Exception OnServerSelect:" + ex.Message);
                                    }
                                };
                                // Saves favorites from the mini list's own view model.
                                miniLocationPage.OnFavoritesChange += () =>
                                {
                                    SettingsHelper.SaveFavorites(viewModel.servers);
                                };
                            }
                            // Every location click shows the same page instance.
                            miniView.Content = miniLocationPage;
                        };
                        miniView.OnOpenMainAppClicked += () => { RestoreApp(); };
                    }

                    // Toggle: a visible mini view is hidden, and a hidden one is placed from the
                    // cursor position at click time through setClick and then shown.
                    // miniViewActive follows, so retry text and failed-connection prompts pause
                    // while the mini view is shown.
                    if (miniView != null)
                    {
                        if (miniView.IsVisible)
                        {
                            miniViewActive = false;
                            try { miniView.Hide(); } catch { }
                        }
                        else
                        {
                            miniView.setClick(System.Windows.Forms.Control.MousePosition.X, System.Windows.Forms.Control.MousePosition.Y);
                            miniViewActive = true;
                            try { miniView.Show(); } catch { }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DebugOutput("Exception trayIcon_Click: " + ex.Message);
            }
        }

        /// <summary>
        /// A double click restores the main window, left button only; nothing happens before the
        /// welcome window exists.
        /// </summary>
        private void trayIcon_DoubleClick(object sender, EventArgs e)
        {
            if (((System.Windows.Forms.MouseEventArgs)e).Button != System.Windows.Forms.MouseButtons.Left) return;
            //// Bring the app window back
            if (welcomeWindow != null)
            {
                RestoreApp();
            }
        }

        /// <summary>
        /// Restores the main window first when it is hidden, so the About page appears in a visible
        /// window.
        /// </summary>
        private void About_Click(Object sender, EventArgs e)
        {
            if (welcomeWindow.IsVisible == false)
            {
                RestoreApp();
            }

            ShowAboutView();
        }

        /// <summary>
        /// Show/Hide flips the main window's visibility; RestoreApp and MinimizeApp keep the
        /// entry's label in step.
        /// </summary>
        private void showHideMenuItem_Click(Object sender, EventArgs e)
        {
            //// hide/show app main window with (un)check
            if (welcomeWindow.IsVisible == true)
            {
                MinimizeApp();
                return;
            }
            RestoreApp();
        }

        /// <summary>
        /// Relabels index 0 as the maximize action and hides the window. Hiding fires the window's
        /// visibility handler, which shows the tray balloon unless skipBalloon is set.
        /// </summary>
        private void MinimizeApp()
        {
            //// Hide app main window
            if (trayIcon != null)
            {
                trayIcon.ContextMenu.MenuItems[0].Text = StaticStrings.TRAY_MENU_MAXIMIZE;
            }

            try { welcomeWindow.Hide(); } catch (Exception ex)
            {
                DebugOutput("MinimizeApp: " + ex.Message);
            }
        }

        /// <summary>
        /// Hides the mini view first so only one of the two windows is on screen, then relabels
        /// index 0 and shows and activates the main window. Errors are logged, not thrown.
        /// </summary>
        private void RestoreApp()
        {
            //// Show app main window
            if (miniView != null)
            {
                if (miniView.IsVisible) {
                    miniViewActive = false;
                    try { miniView.Hide(); } catch { }
                }
            }

            try
            {
                trayIcon.ContextMenu.MenuItems[0].Text = StaticStrings.TRAY_MENU_MINIMIZE;

                try {
                    welcomeWindow.Show();
                    welcomeWindow.Activate();
                }
                catch { }
            }
            catch (Exception ex)
            {
                DebugOutput("RestoreApp: " + ex.Message);
            }
        }

        /// <summary>
        /// Exit from the tray: the balloon is suppressed and the icon is hidden so it does not stay
        /// in the notification area, then the app shuts down.
        /// </summary>
        private void quitMenuItem_Click(Object sender, EventArgs e)
        {
            skipBalloon = true;
            trayIcon.Visible = false;
            Application.Current.Shutdown();
        }

        /// <summary>
        /// When the main window is visible it switches to the connect page first. In either case it
        /// then presses connect through the connect page's view model, so the tray and the page
        /// share one connect flow, and it relies on connectView having been created.
        /// </summary>
        private void connectMenuItem_Click(object sender, EventArgs e)
        {
            if (welcomeWindow.IsVisible)
            {
                try
                {
                    Application.Current.Dispatcher.Invoke(new System.Action(() =>
                    {
                        try { ShowConnectView(); } catch { }
                    }), System.Windows.Threading.DispatcherPriority.Background);
                }
                catch { }
            }
            ((ConnectPageViewModel)connectView.DataContext).ConnectPressed(true);
        }
 

        /// <summary>
        /// Restores the window if it is hidden, then shows settings.
        /// </summary>
        private void settingsMenuItem_Click(Object sender, EventArgs e)
        {
            if (welcomeWindow.IsVisible == false) RestoreApp();

            ShowSettingsView();
        }

        //// Startup methods
        private void StopPing()
        {
            // Disposing and nulling makes StopPing harmless to call again, as the Disconnected
            // branch does twice for user-initiated disconnects.
            if (serverPingTimer != null)
            {
                serverPingTimer.Dispose();
                serverPingTimer = null;
            }
        }

        /// <summary>
        /// Replaces any running ping timer, so only one exists per connection.
        /// </summary>
        private void StartPing()
        {
            if (serverPingTimer != null) { serverPingTimer.Dispose(); serverPingTimer = null; }
            // The first ping comes 5 seconds after Connected for WireGuard and 1 second after for
            // other protocols. Both then repeat every 60 seconds until StopPing.
            if (connection.CurrentProtocol == Protocols.WireGuard)
            {
                serverPingTimer = new Timer(new TimerCallback((_) =>
                {
                    ServerPing();
                }), null, TimeSpan.FromSeconds(5), TimeSpan.FromSeconds(60));
            }
            else
            {
                serverPingTimer = new Timer(new TimerCallback((_) =>
                {
                    ServerPing();
                }), null, TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(60));
            }
        }

        /// <summary>
        /// Runs the ping on a pool task so the timer thread does not block on Ping.Send. A
        /// successful reply is logged, and it is shown on the connect page only if the state is
        /// still Connected when the dispatcher runs, so a late reply after a disconnect is not
        /// displayed. Other reply statuses are ignored, and exceptions are logged.
        /// </summary>
        private void ServerPing()
        {
            Task.Run(
                () =>
                {
                    try
                    {
                        using Ping p = new Ping();
                        // Pings the current server's address with Ping.Send's default timeout.
                        PingReply r = p.Send(connection.CurrentServer.Address);
                        if (r.Status == IPStatus.Success)
                        {
                            AppCoordinator.DebugOutput(StaticStrings.PING_TIME + " " + r.RoundtripTime.ToString());
                            Application.Current.Dispatcher.Invoke(new System.Action(() =>
                            {
                                if (connection.ConnectionState == ConnectionStates.Connected)
                                    ((ConnectPageViewModel)connectView.DataContext).PingTime = r.RoundtripTime.ToString();
                            }), System.Windows.Threading.DispatcherPriority.Background);
                        }
                    }
                    catch (Exception e)
                    {
                        AppCoordinator.DebugOutput("Error while pinging : " + e.Message);
                    }
                });
        }

        /// <summary>
        /// Adds the certificate to the local machine's third-party root store. Writing to
        /// LocalMachine stores needs administrator rights, and any exception reaches Start
        /// uncaught.
        /// </summary>
        private static void InstallCertificate(String cerFileName)
        {
            //// intall ssl certificate (server certificate authority) on local machine
            X509Certificate2 cert = new X509Certificate2(cerFileName);
            X509Store store = new X509Store(StoreName.AuthRoot, StoreLocation.LocalMachine);
            store.Open(OpenFlags.ReadWrite);
            store.Add(cert);
            store.Close();
        }

        /// <summary>
        /// Startup sequence, run once on the UI thread: platform preparation (certificate, driver,
        /// adapter), then the connection object and its handlers, then the welcome window, and
        /// last, network setup and automatic sign-in on a pool task. The handlers must be attached
        /// before the sign-in task starts, so no sign-in event is missed.
        /// </summary>
        public void Start()
        {
            // Only Windows versions below 10 get the bundled root certificate installed.
            if (App.getWindowsMajorVersion() < 10)
            {
                //// install certificate if os is older than win10
                AppCoordinator.InstallCertificate(AppDomain.CurrentDomain.BaseDirectory + "Resources\\ISRG Root X1.cer");
                DebugOutput("Servers CA certificate installed");
            }

            try
            {
                // Assigning the stored value back runs the property's setter with the saved
                // choice. A failure is logged and startup continues.
                SettingsHelper.StartWithWindows = SettingsHelper.StartWithWindows;
            }
            catch (Exception e)
            {
                DebugOutput("An exception has occurred while checking the start with windows option state. " + e.Message);
            }
            // The language is applied before any page is created, so pages are built with the
            // chosen strings.
            SettingsHelper.SetLanguage(SettingsHelper.CurrentLanguage);

            // The tray menu is set up before any page or sign-in, so only the basic entries exist
            // at this point.
            configureContextMenu();
            DebugOutput("Context menu configured");
            SettingsHelper.LoadSplitTunnelingSettings();
            DebugOutput("Split tunneling settings loaded");

            // When the split-tunnel driver service is missing, three hidden cmd runs are made in
            // sequence, each waited for: uninstall through the bundled INF, delete the callouts
            // service with sc, then install through the INF again. The tunnel service is then
            // started.
            if (!WFPWrapper.driverServiceExist())
            {
                Process driverProcess = new Process();
                ProcessStartInfo driverStartInfo = new ProcessStartInfo();
                driverStartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                driverStartInfo.FileName = "cmd.exe";
                driverStartInfo.Verb = "runas";
                driverStartInfo.Arguments = "/C RunDLL32.Exe SETUPAPI.DLL,InstallHinfSection DefaultUninstall 132 " + Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName) + "\\Resources\\driver\\GaltaviaSplitTunneling.inf";
                driverProcess.StartInfo = driverStartInfo;
                driverProcess.Start();
                driverProcess.WaitForExit();
                driverProcess.Close();
                // The same Process and ProcessStartInfo are reused; Close releases the finished
                // process before the next Start.
                driverStartInfo.Arguments = "/C sc delete GaltaviaWFPCallouts";
                driverProcess.StartInfo = driverStartInfo;
                driverProcess.Start();
                driverProcess.WaitForExit();
                driverProcess.Close(); 
                driverStartInfo.Arguments = "/C RunDLL32.Exe syssetup,SetupInfObjectInstallAction DefaultInstall 132 " + Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName) + "\\Resources\\driver\\GaltaviaSplitTunneling.inf";
                driverProcess.StartInfo = driverStartInfo;
                driverProcess.Start();
                driverProcess.WaitForExit();
                driverProcess.Close();
                DebugOutput("Split tunneling driver reinstall attempt");
                WFPWrapper.StartTunnelService();
                // If the service is still missing, split tunneling is switched off in settings, so
                // later connects skip the driver steps.
                if (!WFPWrapper.driverServiceExist()) SettingsHelper.SplitTunnelingEnabled = false;
            }

            // When no tap adapter is found, the bundled installer runs silently (/S), with the
            // build picked by the OS major version. If the adapter is still missing afterwards,
            // OpenVPN is turned off in settings.
            if (!NetworkAdaptersHandler.TapAdapterPresent())
            {
                Process tapProcess = new Process();
                ProcessStartInfo tapStartInfo = new ProcessStartInfo();
                tapStartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                tapStartInfo.Verb = "runas";
                tapStartInfo.Arguments = "/S";
                if (Environment.OSVersion.Version.Major >= 10)
                    tapStartInfo.FileName = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName) + "\\Resources\\openvpn\\tap-windows-9.24.2-I601-Win10.exe";
                else
                    tapStartInfo.FileName = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName) + "\\Resources\\openvpn\\tap-windows-9.24.2-I601-Win7.exe";

                tapProcess.StartInfo = tapStartInfo;
                tapProcess.Start();
                tapProcess.WaitForExit();
                tapProcess.Close();
                if (!NetworkAdaptersHandler.TapAdapterPresent()) SettingsHelper.EnableOpenVPN = false;
            }

            // The connection must exist before the handlers below attach to it.
            connection = new VPNConnectionWrapper();
            NetworkAdaptersHandler.getNetworkInterfaces(false);

            // Retry text is written only while the main connect page exists and the mini view is
            // not shown. retrycount is zero-based, so retrycount 0 shows try 1.
            connection.ConnectionRetry += (int retrycount) =>
            {
                if (connectView != null && !miniViewActive)
                {
                    Application.Current.Dispatcher.Invoke(new System.Action(() =>
                    {
                        ((ConnectPageViewModel)this.connectView.DataContext).WaitMessage = StaticStrings.CONNECTION_RETRY_WAIT_MESSAGE;
                        ((ConnectPageViewModel)this.connectView.DataContext).TryMessage = StaticStrings.CONNECTION_RETRY_TRY_COUNT + " " + (retrycount+1).ToString();
                    }), System.Windows.Threading.DispatcherPriority.Background);
                }
            };

            // The central reaction to connection state, in this order: tray menu, split-tunnel
            // page button, stored state, Error handling, Connected or Disconnected actions,
            // clearing retry text, retry or failure prompt, balloon and user-intent bookkeeping,
            // log line. The earlier steps read connectionattempt, userObjective and
            // isUserInitiated before the bookkeeping near the end changes them.
            connection.StateChanged += (ConnectionStates state) =>
            {
                updateTrayMenu(state);

                //// Update split tunnel screen
                if (splitTunnelingView != null)
                {
                    // Split-tunnel settings are locked during Connecting and Connected and
                    // unlocked only on Disconnected; Error leaves the button as it was.
                    if (state == ConnectionStates.Connected || state == ConnectionStates.Connecting)
                    {
                        Application.Current.Dispatcher.Invoke(new System.Action(() =>
                        {
                            splitTunnelingView.DisableSplitTunnelingButton();
                        }), System.Windows.Threading.DispatcherPriority.Background);
                    }
                    else if (state == ConnectionStates.Disconnected)
                    {
                        Application.Current.Dispatcher.Invoke(new System.Action(() =>
                        {
                            splitTunnelingView.EnableSplitTunnelingButton();
                        }), System.Windows.Threading.DispatcherPriority.Background);
                    }
                }

                // Mirrors the state into settings; ShowConnectView reads it back.
                SettingsHelper.ConnectionState = state;

                // Error becomes a disconnect, started on a pool task so this handler is not held
                // up.
                if (state == ConnectionStates.Error)
                {
                    Task.Run(() =>
                    {
                        connection.Disconnect();
                    });
                }

                // Connected ends any running server switch, records the server as recent,
                // refreshes the location page's recent section if that page exists, and starts
                // pinging.
                if (state == ConnectionStates.Connected)
                {
                    autoconnectinprogress = false;
                    SettingsHelper.AddRecentServer(connection.CurrentServer.ID);

                    Task.Run(() =>
                    {
                        Application.Current.Dispatcher.Invoke(new System.Action(() =>
                        {
                            if (locationView != null) ((SelectLocationViewModel)locationView.DataContext).OnPropertyChanged("RecentServers");
                        }), System.Windows.Threading.DispatcherPriority.Background);
                    });

                    StartPing();
                    // With both the kill switch and BulletShield on, the block installed on
                    // disconnect is lifted once the tunnel is up.
                    if (SettingsHelper.KillSwitch && SettingsHelper.BulletShield)
                    {
                        WFPWrapper.UnblockInternet();
                    }
                    // Split tunneling is turned on once per connection: driver handling, WFP split
                    // on, then a default route bound to the first local-network adapter. The route
                    // is added through a hidden route command that is not waited for, and the WFP
                    // result code is logged.
                    if (SettingsHelper.SplitTunnelingEnabled)
                    {
                        if (!issplittunnel)
                        {
                            NetworkAdaptersHandler.HandleSplitNetworkingDriver(true);
                            WFPWrapper.SplitTunnelOn();
                            issplittunnel = true;
                            foreach (NetworkAdapter adap in NetworkAdaptersHandler.getNetworkInterfaces(false))
                            {
                                if (adap.Type == AdapterType.LocalNetwork)
                                {
                                    Process routeProcess = new Process();
                                    ProcessStartInfo routeStartInfo = new ProcessStartInfo();
                                    routeStartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                                    routeStartInfo.FileName = "cmd.exe";
                                    routeStartInfo.Verb = "runas";
                                    routeStartInfo.Arguments = "/C route add 0.0.0.0 mask 0.0.0.0 0.0.0.0 if " + adap.InterfaceNumber.ToString();
                                    routeProcess.StartInfo = routeStartInfo;
                                    routeProcess.Start();
                                    routeProcess.Dispose();
                                    break;
                                }
                            }
                            DebugOutput("Enable split tunnel on connection " + WFPWrapper.hresult.ToString());
                        }

                        // Adapter monitoring starts once per connection and is stopped again on
                        // Disconnected.
                        if (!ismonitoring)
                        {
                            NetworkAdaptersHandler.StartMonitoring();
                            ismonitoring = true;
                        }
                    }
                }
                else if (state == ConnectionStates.Disconnected)
                {
                    // A disconnect requested by a server switch consumes the waiting flag and
                    // keeps autoconnectinprogress set; any other disconnect ends the switch.
                    if (!autoconnectwaitingfordisconnect)
                    {
                        autoconnectinprogress = false;
                    }
                    else
                    {
                        autoconnectwaitingfordisconnect=false;
                    }
                    StopPing();
                    // Unexpected drop with the kill switch on: without BulletShield, a one-time
                    // notice blocks the internet until it is dismissed, shown only when
                    // connectionattempt is 0. With BulletShield the internet is blocked with no
                    // notice. A user-initiated disconnect blocks only when BulletShield is on.
                    if (connection.isUserInitiated == false)
                    {
                        if (SettingsHelper.KillSwitch)
                        {
                            if (SettingsHelper.BulletShield == false)
                            {
                                if (connection.connectionattempt == 0)
                                {
                                    //// only on the first attempt
                                    BlockInternetUntilUserOk();
                                }
                            }
                            else
                            {
                                WFPWrapper.BlockInternet();
                            }
                        }
                    }
                    else
                    {
                        StopPing();
                        if (SettingsHelper.KillSwitch && SettingsHelper.BulletShield)
                        {
                            WFPWrapper.BlockInternet();
                        }
                    }
                    // Split tunneling is undone once: WFP split off, result logged, driver
                    // released, then adapter monitoring stopped. Both steps run only if
                    // SplitTunnelingEnabled is still on at disconnect time.
                    if (SettingsHelper.SplitTunnelingEnabled)
                    {
                        if (issplittunnel)
                        {
                            WFPWrapper.SplitTunnelOff();
                            issplittunnel = false;
                            DebugOutput("Disable tunnel on disconnection returned " + WFPWrapper.hresult.ToString());
                            NetworkAdaptersHandler.HandleSplitNetworkingDriver(false);
                        }
                        if (ismonitoring)
                        {
                            NetworkAdaptersHandler.StopMonitoring();
                            ismonitoring = false;
                        }
                    }
                }
                else
                {
                    // Any other state, such as Connecting or Error, stops pinging.
                    StopPing();
                }

                // Retry text is cleared once Connected or Disconnected is reached.
                if (state == ConnectionStates.Connected || state == ConnectionStates.Disconnected)
                {
                    Application.Current.Dispatcher.Invoke(new System.Action(() =>
                    {
                        ((ConnectPageViewModel)this.connectView.DataContext).WaitMessage = null;
                        ((ConnectPageViewModel)this.connectView.DataContext).TryMessage = null;
                    }), System.Windows.Threading.DispatcherPriority.Background);
                }

                // Runs when the user wanted Connected but got Disconnected and the mini view is
                // not shown. With prompts on and retries allowed, the first failure
                // (connectionattempt 0) triggers one silent Connect(false) on a pool task. Later
                // failures, or any failure with retries disabled, show the failure dialog. With
                // PromptOnFailedAttempts off, nothing happens here.
                if (connection.userObjective == ConnectionStates.Connected && state==ConnectionStates.Disconnected && !miniViewActive)
                {
                    if (connection.connectionattempt < 1 && connection.GetRetryDisabled() == false && SettingsHelper.PromptOnFailedAttempts == true)
                    {
                        ////retry immediately 1 time before showing failed attempt message
                        Task.Run(() =>
                        {
                            connection.Connect(false); //// auto retry
                        });
                    }
                    else if(SettingsHelper.PromptOnFailedAttempts == true)
                    {
                        {
                            // The attempt count is shown one-based: connectionattempt 2 gives "3 "
                            // followed by the failed message. When retries are disabled, a fixed
                            // message replaces it.
                            var message = (connection.connectionattempt + 1).ToString() + " " + StaticStrings.CONNECTION_RETRY_FAILED_MESSAGE;
                            if (connection.GetRetryDisabled() == true)
                            {
                                message = StaticStrings.CONNECTION_FAILED_RETRY_NOT_APPLICABLE;
                            }
                            Application.Current.Dispatcher.Invoke(new System.Action(() =>
                            {
                                // Both actions turn off future failure prompts when the do-not-ask
                                // box is ticked. The first opens the location page, the second the
                                // protocol page.
                                currentPage.ShowConnectFailedAlert(message, (bool donotaskagain) =>
                                {
                                    //// go change location page
                                    if (donotaskagain) SettingsHelper.PromptOnFailedAttempts = !donotaskagain;
                                    ShowLocationView();

                                }, (bool donotaskagain) =>
                                {
                                    //// action on change protocol
                                    if (donotaskagain) SettingsHelper.PromptOnFailedAttempts = !donotaskagain;
                                    ShowConnectionProtocolView();
                                });
                            }), System.Windows.Threading.DispatcherPriority.Background);
                        }
                        
                    }
                }

                ///// Sync with user's decision to connect / disconnect
                if (!connection.isUserInitiated)
                {
                    // A change the user did not ask for, such as a drop, gets a one-second tray
                    // balloon for Disconnected or Connected; other states show none.
                    switch (state)
                    {
                        case ConnectionStates.Disconnected:
                            trayIcon.ShowBalloonTip(1000, "ValraTo", StaticStrings.STATUS_DISCONNECTED, trayIcon.BalloonTipIcon);
                            break;
                        case ConnectionStates.Connected:
                            trayIcon.ShowBalloonTip(1000, "ValraTo", StaticStrings.STATUS_CONNECTED, trayIcon.BalloonTipIcon);
                            break;
                    }
                }
                else
                {
                    // When the state reaches the user's objective, the objective resets to
                    // Disconnected and the request is marked handled, so a later drop counts as
                    // not user-initiated and gets a balloon. A wanted Connected that ended in
                    // Disconnected clears only the flag.
                    if (connection.userObjective == state)
                    {
                        connection.userObjective = ConnectionStates.Disconnected;
                        connection.isUserInitiated = false;
                    }
                    else if(connection.userObjective == ConnectionStates.Connected && state== ConnectionStates.Disconnected)
                    {
                        connection.isUserInitiated = false;
                    }
                }

                // For Connected, the log adds the time elapsed since SettingsHelper.timetoconnect:
                // the tick difference divided by TicksPerMillisecond (10,000). A difference of
                // 25,000,000 ticks logs "2500ms".
                AppCoordinator.DebugOutput("=====================================> ConnectionState: " + state.ToString() + " " + (state==ConnectionStates.Connected?(((DateTime.Now.Ticks-SettingsHelper.timetoconnect)/TimeSpan.TicksPerMillisecond)).ToString()+"ms":""));
            };

            // Failed sign-in: on the UI thread IsSigningIn is cleared and the reason is logged.
            // With no page yet, the welcome window is shown; otherwise its buttons are re-enabled
            // and the message is shown as an alert.
            ApiManager.OnFailedSignIn += (message) =>
            {
                Application.Current.Dispatcher.Invoke(new System.Action(() =>
                {
                    if (loginView != null)
                    {
                        ((LoginViewModel)loginView.DataContext).IsSigningIn = false;
                    }
                    DebugOutput(@"Sign in failed: " + message);

                    if (currentPage == null) {
                        ShowWelcomeView();
                    }
                    else
                    {
                        if (welcomeWindow != null) welcomeWindow.ButtonsDisplay(true);
                        currentPage.ShowAlert(message, false, null, null, "Ok", "Cancel");
                    }
                }), System.Windows.Threading.DispatcherPriority.Background);
            };

            // Successful sign-in: advances the splash, adds the tray Connect and Settings entries,
            // and subscribes the handlers before starting the fetches so their completions are not
            // missed. userDataFetched is reset first, so AfterFirstDataFetch waits for this
            // sign-in's user data. The server list, OpenVPN config and translations are requested
            // alongside the user data.
            ApiManager.OnSignedIn += () =>
            {

                incrementLoader();
                DebugOutput("User signed in");
                addConnectedTrayMenuEntries();
                DataFetch.ServersUpdated += AfterFirstDataFetch;

                DataFetch.UserRelatedFetched += (bool fetchstatus) =>
                {
                    userDataFetched = true;
                    userDataOk = fetchstatus;
                };
                ServerFetchCount = 0;
                DebugOutput("Get servers triggered");

                userDataFetched = false;
                DataFetch.GetUserRelated(this);
                DataFetch.GetServers();
                DataFetch.GetOpenVPNConfig(this);
                DataFetch.GetTranslations();

                SettingsHelper.SetLanguage(SettingsHelper.CurrentLanguage);
            };
            
            //// Show welcome page
            ShowWelcomeView(true, false);
            // Shown without the sign-in buttons while the background startup decides between
            // automatic sign-in and showing the buttons.
            DebugOutput("Show welcome page");


            Task.Run(() => //// do rest in a separate thread for the splash screen
            {
                DebugOutput("Start Internet Initialization (domain routing)");
                // If network setup fails, the welcome view gets an alert whose buttons both shut
                // the app down. If it succeeds and saved credentials exist, sign-in continues
                // through OnSignedIn or OnFailedSignIn. Without credentials, the welcome view is
                // shown again with its buttons.
                if (ApiManager.initializeInternet() == true)
                {
                    //// Automatic sign in with saved credentials
                    if (CheckLogin() == false)
                    {
                        //// no saved credentials, show welcome page
                        Application.Current.Dispatcher.Invoke(new System.Action(() =>
                        {
                            ShowWelcomeView();
                        }), System.Windows.Threading.DispatcherPriority.Background);
                    }
                } else
                {
                    Application.Current.Dispatcher.Invoke(new System.Action(() =>
                    {
                        ShowWelcomeView();
                        if (currentPage != null)
                        {
                            currentPage.ShowAlert(StaticStrings.CANNOT_CONNECT_TO_API, false, () =>
                            {
                                skipBalloon = true;
                                Application.Current.Shutdown();
                            }, () =>
                            {
                                skipBalloon = true;
                                Application.Current.Shutdown();
                            }, "Ok", "Cancel");
                        }
                    }), System.Windows.Threading.DispatcherPriority.Background);
                }
                
            });
        }

        /// <summary>
        /// Handler for the periodic refresh, subscribed on each timer tick. A non-empty list
        /// unsubscribes it, re-raises SelectedServer on the connect page when the main location
        /// page was never created, and ends the refresh. An empty list requests the servers again,
        /// keeping the handler subscribed and the refresh flag set, so timer ticks keep skipping.
        /// </summary>
        private void ServerListFetch()
        {
            if (SettingsHelper.ServersList.Count > 0)
            {
                DataFetch.ServersUpdated -= ServerListFetch;
                // When the main location page exists, its view model is subscribed to
                // ServersUpdated, and its OnServerListRefresh handler raises the same
                // notification.
                if (locationView == null)
                {
                    Application.Current.Dispatcher.Invoke(new System.Action(() =>
                    {
                        ((ConnectPageViewModel)connectView.DataContext).OnPropertyChanged("SelectedServer");
                    }), System.Windows.Threading.DispatcherPriority.Background);
                }

                ServerRefreshOngoing = false;
            }
            else
            {
                DataFetch.GetServers();
            }
        }

        /// <summary>
        /// Returns Top, Left, Height and Width, in that order, of the window showing the current
        /// page. All four stay 0 when there is no current page, the window is hidden, the page is
        /// not hosted in a window, or reading fails.
        /// </summary>
        public static Double[] GetCurrentWindowLocation()
        {
            Double[] location = new Double[4] { 0, 0, 0, 0 };
            if (currentPage != null)
            {
                try
                {
                    // The welcome window is matched by type name because it is a Window, not a
                    // Page; Window.GetWindow is used only for pages.
                    if (currentPage.GetType().Name == "WelcomeWindow")
                    {
                        if (((WelcomeWindow)currentPage).IsVisible == true)
                        {
                            location[0] = ((WelcomeWindow)currentPage).Top;
                            location[1] = ((WelcomeWindow)currentPage).Left;
                            location[2] = ((WelcomeWindow)currentPage).Height;
                            location[3] = ((WelcomeWindow)currentPage).Width;
                        }
                    }
                    else if (System.Windows.Window.GetWindow((Page)currentPage) != null && System.Windows.Window.GetWindow((Page)currentPage).IsVisible == true)
                    {
                        location[0] = System.Windows.Window.GetWindow((Page)currentPage).Top;
                        location[1] = System.Windows.Window.GetWindow((Page)currentPage).Left;
                        location[2] = System.Windows.Window.GetWindow((Page)currentPage).Height;
                        location[3] = System.Windows.Window.GetWindow((Page)currentPage).Width;
                    }

                }
                catch { }
            }
            return location;
        }
        /// <summary>
        /// Runs on every ServersUpdated while subscribed. A non-empty list advances the splash and
        /// waits on a pool task for the user data, then either shows a problem popup or finishes
        /// sign-in. An empty list triggers a new request, up to three retries: counts 1, 2 and 3
        /// retry, and the fourth empty result (count 4) shows an alert with [count] replaced by 4,
        /// whose buttons both shut down.
        /// </summary>
        private void AfterFirstDataFetch()
        {
            if (SettingsHelper.ServersList.Count > 0)
            {
                incrementLoader();
                Task.Run(() =>
                {
                    // Polls every 100 ms until the UserRelatedFetched handler has reported.
                    while (userDataFetched == false)
                    {
                        try
                        {
                            Thread.Sleep(100);
                        }
                        catch { }
                    }
                    if (userDataOk == false)
                    {   
                        if (afterLoginProblemPopupUp == false)
                        {
                            afterLoginProblemPopupUp = true;
                            // Unsubscribing stops later list updates from running this again while
                            // the popup is open.
                            DataFetch.ServersUpdated -= AfterFirstDataFetch;
                            // When there is no service but both product and profile were fetched,
                            // the popup offers the account website; any other combination gets a
                            // generic error popup that offers support. Whichever button is
                            // pressed, both popups return to the welcome view and clear
                            // IsSigningIn.
                            if (DataFetch.gotService == false && DataFetch.gotProduct == true && DataFetch.gotProfile == true)
                            {
                                //// problem is no service => desktop is probably expired or suspended
                                Application.Current.Dispatcher.Invoke(new System.Action(() =>
                                {
                                    AlertPopup(StaticStrings.STARTUP_NO_SERVICE, () =>
                                    {
                                        afterLoginProblemPopupUp = false;
                                        Process.Start(new ProcessStartInfo() { FileName = "https://www.vpnvendor.example/account/clientarea", UseShellExecute = true });
                                        ShowWelcomeView();
                                        if (loginView != null)
                                        {
                                            ((LoginViewModel)loginView.DataContext).IsSigningIn = false;
                                        }
                                    }, () =>
                                    {
                                        afterLoginProblemPopupUp = false;
                                        ShowWelcomeView();
                                        if (loginView != null)
                                        {
                                            ((LoginViewModel)loginView.DataContext).IsSigningIn = false;
                                        }
                                    }, false, StaticStrings.STARTUP_OPEN_WEBSITE, StaticStrings.STARTUP_CANCEL, true);
                                }), System.Windows.Threading.DispatcherPriority.Background);
                            }
                            else
                            {
                                //// error is undetermined, offer to contact support
                                Application.Current.Dispatcher.Invoke(new System.Action(() =>
                                {
                                    AlertPopup(StaticStrings.STARTUP_UNDETERMINED_ERROR, () =>
                                    {
                                        afterLoginProblemPopupUp = false;
                                        //// actions on OK
                                        ShowWelcomeView();
                                        if (loginView != null)
                                        {
                                            ((LoginViewModel)loginView.DataContext).IsSigningIn = false;
                                        }
                                    }, () =>
                                    {
                                        ////actions on CANCEL
                                        afterLoginProblemPopupUp = false;
                                        Process.Start(new ProcessStartInfo() { FileName = "https://support.vpnvendor.example/hc/en-us/requests/new", UseShellExecute = true });
                                        ShowWelcomeView();
                                        if (loginView != null)
                                        {
                                            ((LoginViewModel)loginView.DataContext).IsSigningIn = false;
                                        }
                                    }, false, StaticStrings.STARTUP_OK, StaticStrings.START_CONTACT_SUPPORT, true);
                                }), System.Windows.Threading.DispatcherPriority.Background);
                            }
                        }
                        
                    }
                    else
                    {

                        // Success path on the UI thread: the welcome view is reset (buttons on,
                        // not shown again) and at once replaced by the connect page, so
                        // connectView exists before isUserSignedIn is set.
                        Application.Current.Dispatcher.Invoke(new System.Action(() =>
                        {
                            DebugOutput("Server list retrieved, attempt " + ServerFetchCount.ToString());
                            if (loginView != null)
                            {
                                ((LoginViewModel)loginView.DataContext).IsSigningIn = false;
                            }
                            ShowWelcomeView(false);
                            ShowConnectView();

                            isUserSignedIn = true;

                            //// Check update
                            Task.Run(() =>
                            {
                                // Update check on a pool task; release notes are requested only
                                // when a version string came back.
                                string ver = ApiManager.GetLatestVersion();

                                string releasenotes = "";

                                /// fetch release note
                                if (ver != "")
                                {
                                    releasenotes = ApiManager.GetReleaseNotes(ver);
                                }


                                Application.Current.Dispatcher.Invoke(new System.Action(() =>
                                {
                                    // Offers the update when the latest version differs from the
                                    // running one and is not the version the user chose to skip.
                                    // Placeholders: {b} becomes a line break, [ver] the latest
                                    // version and [curver] the running version.
                                    if (ver != App.GetVersionString()
                                        && ver != SettingsHelper.UpdateSkip)
                                    {
                                        //// New version of app is available, download
                                        //// skip if version Skip set

                                        CustomDialog updateCheckNav = new CustomDialog(
                                            ValraTo.Resources.StaticStrings.NEW_UPDATE_AVAILABLE2.Replace("{b}", "\n").Replace("[ver]", ver).Replace("[curver]", App.GetVersionString()),
                                            ValraTo.Resources.StaticStrings.UPDATE_CHECK_TITLE,
                                            ValraTo.Resources.StaticStrings.UPDATE_BUTTON,
                                            ValraTo.Resources.StaticStrings.UPDATE_SKIP_BUTTON,
                                            true,
                                            false,
                                            ValraTo.Resources.StaticStrings.UPDATE_SKIP_CHECKBOXMESSAGE,
                                            (bool ask) =>
                                            {
                                                // The update downloads, and ticking the box also
                                                // stores this version as skipped for future
                                                // startups.
                                                DownloadUpdate();
                                                if (ask) SettingsHelper.UpdateSkip = ver;
                                            },
                                            (bool ask) =>
                                            {
                                                // The skip button stores the version only when the
                                                // box is ticked.
                                                if (ask) SettingsHelper.UpdateSkip = ver;
                                            }, null, true, releasenotes);
                                        updateCheckNav.Show();
                                        updateCheckNav.Topmost = true;
                                    }
                                }), System.Windows.Threading.DispatcherPriority.Background);
                            });

                            // ConnectOnStart presses connect once, after the connect page is
                            // shown.
                            if (SettingsHelper.ConnectOnStart)
                            {
                                ((ConnectPageViewModel)this.connectView.DataContext).ConnectPressed(true);
                            }

                            // From here on, ServersUpdated goes to ServerListFetch and the
                            // location view models, not to this method.
                            DataFetch.ServersUpdated -= AfterFirstDataFetch;

                            //// Activate server refresh timer
                            if(serverRefreshTimer != null)
                            {
                                serverRefreshTimer.Dispose();
                                serverRefreshTimer = null;
                            }
                            // The refresh timer first fires 5 minutes after sign-in and then every
                            // 5 minutes, on a thread-pool thread. A tick does nothing while a
                            // refresh is pending; otherwise it subscribes ServerListFetch before
                            // calling GetServers, so the result reaches it.
                            serverRefreshTimer = new Timer(new TimerCallback((_) =>
                            {
                                if(ServerRefreshOngoing == false)
                                {
                                    ServerRefreshOngoing = true;
                                    DataFetch.ServersUpdated += ServerListFetch;
                                    DataFetch.GetServers();
                                }
                            }), null, TimeSpan.FromMinutes(5), TimeSpan.FromMinutes(5));

                        }), System.Windows.Threading.DispatcherPriority.Background);
                    }

                });
            }
            else
            {
                ServerFetchCount++;
                if (ServerFetchCount < 4)
                {
                    DebugOutput("Get servers list, retry " + ServerFetchCount.ToString());
                    DataFetch.GetServers();
                }
                else
                {
                    Application.Current.Dispatcher.Invoke(new System.Action(() =>
                    {
                        AlertPopup(StaticStrings.SERVER_LIST_FETCH_FAILED.Replace("[count]", ServerFetchCount.ToString()), () =>
                        {
                            skipBalloon = true;
                            Application.Current.Shutdown();
                        }, () =>
                        {
                            skipBalloon = true;
                            Application.Current.Shutdown();
                        });
                    }), System.Windows.Threading.DispatcherPriority.Background);
                }
            }
        }

        /// <summary>
        /// Downloads on a pool task. On success it opens an install dialog whose button copies
        /// Updater.exe from the install folder into the temp ValraTo folder, starts it hidden with
        /// redirected standard input and output, and shuts the app down. On failure it shows an
        /// OK-only dialog with {b} turned into a line break.
        /// </summary>
        void DownloadUpdate()
        {
            Task.Run(() =>
            {
                if (ApiManager.DownloadLatest() == true)
                {
                    Application.Current.Dispatcher.Invoke(new System.Action(() =>
                    {
                        CustomDialog updateNav = new CustomDialog(
                            ValraTo.Resources.StaticStrings.NEW_UPDATE_MESSAGE2,
                            ValraTo.Resources.StaticStrings.UPDATE_INSTALL_TITLE,
                            ValraTo.Resources.StaticStrings.UPDATE_INSTALL_BUTTON,
                            ValraTo.Resources.StaticStrings.UPDATE_INSTALL_CANCEL,
                            false,
                            false, "",
                            (bool ask) =>
                            {
                                //// Run updater and exit
                                File.Copy(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName) + "\\Updater.exe", Path.GetTempPath() + "ValraTo\\Updater.exe");
                                Process.Start(new ProcessStartInfo(Path.GetTempPath() + "ValraTo/Updater.exe","")
                                {
                                    CreateNoWindow = true,
                                    UseShellExecute = false,
                                    WindowStyle = ProcessWindowStyle.Hidden,
                                    RedirectStandardInput = true,
                                    RedirectStandardOutput = true
                                });

                                Application.Current.Shutdown();
                            }, null, null, true, "");
                        updateNav.Show();
                        updateNav.Topmost = true;
                    }), System.Windows.Threading.DispatcherPriority.Background);
                }
                else
                {
                    Application.Current.Dispatcher.Invoke(new System.Action(() =>
                    {
                        CustomDialog updateNav = new CustomDialog(
                            StaticStrings.UPDATE_DOWNLOAD_FAILED.Replace("{b}", "\n"),
                            ValraTo.Resources.StaticStrings.UPDATE_DOWNLOAD_TITLE,
                            StaticStrings.STARTUP_OK, "", false, false, "", null, null, null, false, "");
                        updateNav.Show();
                        updateNav.Topmost = true;
                    }), System.Windows.Threading.DispatcherPriority.Background);
                }
            });
        }

        /// <summary>
        /// Disconnects and waits up to 50 seconds (50000 ms) for the next state change, then stops
        /// the server refresh. On a full exit it also hides the tray icon, disposes the connection
        /// and releases the WFP block, split tunnel, engine and driver service. Sign-out passes
        /// false, which keeps the tray icon, connection and drivers for the next sign-in.
        /// </summary>
        public void Exit(Boolean notsignout = true)
        {
            bool notdisconnected = false;
            if (connection != null)
            {
                // The wait flag is armed only when the connection is not already disconnected, and
                // any state change ends the wait, not only Disconnected.
                if(connection.ConnectionState != ConnectionStates.Disconnected)
                {
                    notdisconnected = true;
                    connection.StateChanged += (ConnectionStates state) =>
                    {
                        notdisconnected = false;
                    };
                }
                connection.Disconnect();
                DateTime now = DateTime.Now;
                while (notdisconnected == true && DateTime.Now.CompareTo(now.AddMilliseconds(50000)) < 0)
                {
                    //// lets the state handlers' Dispatcher.Invoke calls run while this waits on the UI thread
                    Application.Current.Dispatcher.Invoke(new System.Action(() => System.Threading.Thread.Sleep(100)), System.Windows.Threading.DispatcherPriority.Background);
                }
            }
            if (serverRefreshTimer != null)
            {
                serverRefreshTimer.Dispose();
                serverRefreshTimer = null;
            }
            if (notsignout)
            {
                trayIcon.Visible = false;
                if (connection != null) connection.Dispose();
                WFPWrapper.UnblockInternet(); //// unblock if blocked
                WFPWrapper.SplitTunnelOff(); //// release driver resource
                WFPWrapper.CloseEngine(); //// release engine resource
                WFPWrapper.StopTunnelService(); //// stop split tunnel driver service
            }
        }

        /// <summary>
        /// Returns true when both the saved username and the saved password are non-empty and a
        /// sign-in was started. The result of the sign-in arrives later through OnSignedIn or
        /// OnFailedSignIn, not through this value.
        /// </summary>
        private Boolean CheckLogin()
        {
            //// Auto sign in, use the saved credentials if present
            String username = SettingsHelper.Username;
            String password = SettingsHelper.Password;
            if (username != null && username != "" && password != null && password != "")
            {
                DebugOutput("Begin automatic sign in");
                ApiManager.CheckLogin(username, password);
                return true;
            }
            return false;
        }

        /// <summary>
        /// The first call builds the main window and its handlers, makes it the application's
        /// MainWindow and shows it when show is true. Later calls only set the buttons and put the
        /// welcome grid back as content; they neither show nor hide the window. In both cases the
        /// welcome window becomes currentPage.
        /// </summary>
        public void ShowWelcomeView(Boolean show = true, Boolean withbuttons = true)
        {
            if (welcomeWindow == null)
            {
                welcomeWindow = new WelcomeWindow();
                welcomeWindow.ButtonsDisplay(withbuttons);
                welcomeWindow.OnSignInClicked += () =>
                {
                    ShowLoginView();
                };
                welcomeWindow.OnSignUpClicked += () =>
                {
                    GoToSignUp();
                };
                welcomeWindow.OnShowAboutClicked += () =>
                {
                    ShowAboutView();
                };
                //// on close (x): prompt, minimize to tray or quit depending on settings
                welcomeWindow.OnWindowClosing += (CancelEventArgs e) =>
                {
                    // PromptOnExit on: the first close is cancelled and a minimize-or-exit dialog
                    // opens, and further closes while it is open are cancelled too. Minimize and
                    // Exit both store PromptOnExit as the opposite of the do-not-ask box, and with
                    // the box ticked they remember the choice in MinimizeOnExit. Prompt off:
                    // MinimizeOnExit cancels the close and minimizes; otherwise the close goes
                    // ahead with the balloon suppressed.
                    if (SettingsHelper.PromptOnExit == true)
                    {
                        if (canshowprompt)
                        {
                            canshowprompt = false;
                            e.Cancel = true;
                            CustomDialog exitPrompt = new CustomDialog(
                                StaticStrings.APP_MINIMIZE_NOTICE,
                                ValraTo.Resources.StaticStrings.APP_MINIMIZE_TITLE,
                                ValraTo.Resources.StaticStrings.APP_MINIMIZE_MINIMIZE_BTN,
                                ValraTo.Resources.StaticStrings.APP_MINIMIZE_EXIT_BTN,
                                true,
                                !SettingsHelper.PromptOnExit,
                                ValraTo.Resources.StaticStrings.AUTO_CONNECT_DO_NOT_ASK_AGAIN,
                                (bool ask) =>
                                {
                                    SettingsHelper.PromptOnExit = !ask;
                                    if (ask == true) SettingsHelper.MinimizeOnExit = true;
                                    MinimizeApp();
                                },
                                (bool ask) =>
                                {
                                    SettingsHelper.PromptOnExit = !ask;
                                    if (ask == true) SettingsHelper.MinimizeOnExit = false;
                                    skipBalloon = true;
                                    trayIcon.Visible = false;
                                    Application.Current.Shutdown();
                                },
                                (bool ask) =>
                                {
                                    // Closing the dialog re-arms the prompt.
                                    canshowprompt = true;
                                }, true, "");
                            exitPrompt.Show();
                            exitPrompt.Topmost = true;
                        }
                        else
                        {
                            e.Cancel = true;
                        }
                    }
                    else
                    {
                        //// prompt is false
                        if (SettingsHelper.MinimizeOnExit)
                        {
                            e.Cancel = true;
                            MinimizeApp();
                        }
                        else
                        {
                            skipBalloon = true;
                        }
                    }
                };
                // Each hide shows a 1.5-second tray balloon unless skipBalloon was set. The flag
                // is cleared after each hide, so it covers only one hide.
                welcomeWindow.OnVisibilityChanged += () =>
                {
                    if (!welcomeWindow.IsVisible)
                    {
                        if (!skipBalloon && trayIcon !=null) trayIcon.ShowBalloonTip(1500, "ValraTo", StaticStrings.MINIMIZED_TO_TRAY_BALLON, trayIcon.BalloonTipIcon);
                        skipBalloon = false;
                    }
                };
                // Setting MainWindow makes Application.Current.MainWindow refer to this window,
                // which the later branch uses to swap content.
                Application.Current.MainWindow = welcomeWindow;
                welcomeWindow.Content = welcomeWindow.contentGrid;
                if (show == true)
                {
                    try { Application.Current.MainWindow.Show(); } catch { }
                }
            }
            else
            {
                welcomeWindow.ButtonsDisplay(withbuttons);
                Application.Current.MainWindow.Content = welcomeWindow.contentGrid;
            }

            currentPage = welcomeWindow;
        }

        /// <summary>
        /// Each call adds 12 to the splash progress on the UI thread. This class calls it at
        /// sign-in and in AfterFirstDataFetch when a non-empty list arrives, so one of each gives
        /// 24.
        /// </summary>
        public void incrementLoader()
        {
            Application.Current.Dispatcher.Invoke(new System.Action(() =>
            {
                if (welcomeWindow != null) welcomeWindow.LoadPercentage += 12;
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        /// <summary>
        /// The login page is built once and pre-filled with the saved credentials. Both sign-up and
        /// forgot-password open the sign-up site through GoToSignUp.
        /// </summary>
        public void ShowLoginView()
        {
            if (loginView == null)
            {
                LoginViewModel loginViewModel = new LoginViewModel();
                loginView = new LoginPage();
                currentPages.Add(loginView);
                loginView.DataContext = loginViewModel;
                loginView.OnSignUpClicked += () =>
                {
                    GoToSignUp();
                };
                loginView.OnForgotPasswordClicked += () =>
                {
                    GoToSignUp();
                };
                loginViewModel.Password = SettingsHelper.Password;
                loginViewModel.Email = SettingsHelper.Username;
                // WPF's PasswordBox.Password cannot be bound, so the saved password is written
                // straight into the control as well as into the view model.
                loginView.passwordTextBox.Password = SettingsHelper.Password;
            }
            welcomeWindow.Content = loginView;
            currentPage = loginView;
        }

        /// <summary>
        /// The connect page is built once around the shared connection, with navigation to the
        /// settings, account and location pages and a key chord on the main window that toggles
        /// debug output. It becomes currentPage, so alerts land here.
        /// </summary>
        public void ShowConnectView()
        {
            ConnectionStates state = SettingsHelper.ConnectionState;
            if (connectView == null)
            {
                connectView = new ConnectPage();
                currentPages.Add(connectView);
                ConnectPageViewModel connectViewModel = new ConnectPageViewModel(
                    connection);
                connectView.DataContext = connectViewModel;
                // Quick-launch changes made elsewhere re-raise the two dependent properties on
                // this view model.
                SettingsHelper.OnQuickLaunchEnabledChanged += () =>
                {
                    connectViewModel.OnPropertyChanged("QuickLaunchEnabled");
                    connectViewModel.OnPropertyChanged("ButtonPosition");
                };
                //// Activate debug mode with ctrl shift k + d + b
                welcomeWindow.ApplicationWindow.InputBindings.Add(new KeyBinding(
                    new ToggleDebug(connectView.ShowDebug), 
                    new MultiKeyGesture(new[] { Key.K, Key.D, Key.B }, ModifierKeys.Control | ModifierKeys.Shift)));
                connectView.OnSettingsClicked += () =>
                {
                    ShowSettingsView();
                };
                connectView.OnAccountClicked += () =>
                {
                    ShowAccountView();
                };
                connectView.OnLocationClicked += () =>
                {
                    ShowLocationView();
                };
            }
            welcomeWindow.Content = connectView;
            currentPage = connectView;
        }

        /// <summary>
        /// The main location page is built once; its view model is given the page and receives
        /// server updates through DataFetch.ServersUpdated. Choosing a server here may prompt,
        /// auto-connect or only select, depending on settings and connection state.
        /// </summary>
        public void ShowLocationView()
        {
            if (locationView == null)
            {
                locationView = new SelectLocationPage();
                currentPages.Add(locationView);
                SelectLocationViewModel viewModel = new SelectLocationViewModel(locationView.locationsListing, locationView);
                locationView.DataContext = viewModel;
                locationView.OnBackClicked += () =>
                {
                    ShowConnectView();
                };
                locationView.OnSelectionChange += viewModel.SelectedServerChanged;
                locationView.OnOptionsClick += viewModel.OptionsClicked;
                DataFetch.ServersUpdated += viewModel.ReceiveServerUpdate;
                viewModel.OnServerListRefresh += () =>
                {
                    Application.Current.Dispatcher.Invoke(new System.Action(() =>
                    {
                        ((ConnectPageViewModel)this.connectView.DataContext).OnPropertyChanged("SelectedServer");
                    }), System.Windows.Threading.DispatcherPriority.Background);
                };
                // The same flow as the mini view's handler, plus a prompt: when
                // PromptOnServerSelect is on and the connection is Connecting or Connected, the
                // dialog decides and the handler returns. Otherwise AutoConnectOnServerSelect
                // chooses between auto-connect (connect, or disconnect then reconnect) and
                // selecting only; both end on the connect page.
                viewModel.OnServerSelect += server =>
                {
                    if (this.connectView != null)
                    {
                        if (miniLocationPage != null) miniLocationPage.DeselectAll();
                        if (this.locationView != null)
                        {
                            this.locationView.DeselectAll();
                            this.locationView.MarkServersSelected(server.ID);
                        }
                        // Re-selecting the current server, or selecting while a switch is running,
                        // does nothing.
                        if (SettingsHelper.CurrentServer != server && !autoconnectinprogress)
                        {
                            SettingsHelper.CurrentServer = server;
                            if (SettingsHelper.PromptOnServerSelect)
                            {
                                if (connection.ConnectionState == ConnectionStates.Connecting || connection.ConnectionState == ConnectionStates.Connected)
                                {
                                    // Only one prompt opens at a time. Choices made while it is
                                    // open are stored as the current server but get no prompt of
                                    // their own.
                                    if (canshowconnectprompt)
                                    {
                                        canshowconnectprompt = false;
                                        string msg = "";
                                        if (connection.ConnectionState == ConnectionStates.Connecting)
                                        {
                                            msg = StaticStrings.AUTO_CONNECT_IS_CONNECTING_NOTICE;
                                        }
                                        else if (connection.ConnectionState == ConnectionStates.Connected)
                                        {
                                            msg = StaticStrings.AUTO_CONNECT_IS_CONNECTED_NOTICE;
                                        }
                                        CustomDialog connectPrompt = new CustomDialog(
                                            msg,
                                            StaticStrings.AUTO_CONNECT_TITLE,
                                            StaticStrings.AUTO_CONNECT_CONNECT_BTN,
                                            StaticStrings.AUTO_CONNECT_DO_NOT_CONNECT_BTN,
                                            true,
                                            !SettingsHelper.PromptOnServerSelect,
                                            StaticStrings.AUTO_CONNECT_DO_NOT_ASK_AGAIN,
                                            (bool ask) =>
                                            {
                                                // Connect stores PromptOnServerSelect as the
                                                // opposite of the box and, if the box is ticked,
                                                // turns auto-connect on for later choices. It then
                                                // connects or switches the same way as the
                                                // auto-connect path below.
                                                SettingsHelper.PromptOnServerSelect = !ask;
                                                if (ask == true) SettingsHelper.AutoConnectOnServerSelect = true;

                                                ShowConnectView();
                                                AppCoordinator.DebugOutput("Auto Connecting on server changed");
                                                ((ConnectPageViewModel)this.connectView.DataContext).SelectedServer = server;
                                                if (connection.ConnectionState == ConnectionStates.Disconnected)
                                                {
                                                    Task.Run(() =>
                                                     {
                                                         Application.Current.Dispatcher.Invoke(new System.Action(() =>
                                                         {
                                                             AppCoordinator.DebugOutput("Connecting to server with current state " + connection.ConnectionState.ToString());
                                                             ((ConnectPageViewModel)this.connectView.DataContext).ConnectPressed(true);
                                                         }), System.Windows.Threading.DispatcherPriority.Background);
                                                    });
                                                }
                                                else if (connection.ConnectionState != ConnectionStates.Error)
                                                {
                                                    AppCoordinator.DebugOutput("Disconnect then connect");
                                                    // In this copy autoconnectinprogress is set on the
                                                    // worker thread before the dispatcher call, and the
                                                    // waiting flag inside that call. The polling and the
                                                    // second press follow the same pattern as below.
                                                    Task.Run(() =>
                                                    {
                                                        autoconnectinprogress = true;
                                                        Application.Current.Dispatcher.Invoke(new System.Action(() =>
                                                        {
                                                            autoconnectwaitingfordisconnect = true;
                                                            AppCoordinator.DebugOutput("Disconnecting before connect");
                                                            ((ConnectPageViewModel)this.connectView.DataContext).ConnectPressed(true);
                                                        }), System.Windows.Threading.DispatcherPriority.Background);
                                                        while (connection.ConnectionState != ConnectionStates.Disconnected)
                                                        {
                                                            Thread.Sleep(100);
                                                        }
                                                        while (connection.inConnect)
                                                        {
                                                            Thread.Sleep(100);
                                                        }
                                                        Application.Current.Dispatcher.Invoke(new System.Action(() =>
                                                        {
                                                            AppCoordinator.DebugOutput("Connecting to server with current state " + connection.ConnectionState.ToString());
                                                            ((ConnectPageViewModel)this.connectView.DataContext).ConnectPressed(true);
                                                            autoconnectinprogress = false;
                                                        }), System.Windows.Threading.DispatcherPriority.Background);
                                                    });
                                                }
                                            },
                                            (bool ask) =>
                                            {
                                                // Do not connect keeps the server selected for the
                                                // next manual connect and, if the box is ticked,
                                                // turns auto-connect off for later choices.
                                                SettingsHelper.PromptOnServerSelect = !ask;
                                                if (ask == true) SettingsHelper.AutoConnectOnServerSelect = false;
                                                ((ConnectPageViewModel)this.connectView.DataContext).SelectedServer = server;
                                                ShowConnectView();
                                            },
                                            (bool ask) =>
                                            {
                                                // Closing the dialog re-arms the prompt.
                                                canshowconnectprompt = true;
                                            }, true, "");
                                        connectPrompt.Show();
                                        connectPrompt.Topmost = true;
                                    }
                                    // Returns so the auto-connect path below does not also run
                                    // while the prompt decides.
                                    return;
                                } 
                            }
                            // Reached with prompts off, or when the connection is Disconnected or
                            // in Error. The second autoconnectinprogress check repeats the outer
                            // one.
                            if (SettingsHelper.AutoConnectOnServerSelect && !autoconnectinprogress)
                            {
                                ((ConnectPageViewModel)this.connectView.DataContext).SelectedServer = server;
                                ShowConnectView();
                                AppCoordinator.DebugOutput("Auto Connecting on server changed");
                                if (connection.ConnectionState == ConnectionStates.Disconnected)
                                {
                                    Task.Run(() =>
                                    {
                                        Application.Current.Dispatcher.Invoke(new System.Action(() =>
                                        {
                                            AppCoordinator.DebugOutput("Connecting to server with current state " + connection.ConnectionState.ToString());
                                            ((ConnectPageViewModel)this.connectView.DataContext).ConnectPressed(true);
                                        }), System.Windows.Threading.DispatcherPriority.Background);
                                    });
                                }
                                else if (connection.ConnectionState != ConnectionStates.Error)
                                {
                                    Task.Run(() =>
                                    {
                                        Application.Current.Dispatcher.Invoke(new System.Action(() =>
                                        {
                                            autoconnectinprogress = true;
                                            autoconnectwaitingfordisconnect = true;
                                            AppCoordinator.DebugOutput("Disconnecting before connect");
                                            ((ConnectPageViewModel)this.connectView.DataContext).ConnectPressed(true);
                                        }), System.Windows.Threading.DispatcherPriority.Background);
                                        while (connection.ConnectionState != ConnectionStates.Disconnected)
                                        {
                                            Thread.Sleep(100);
                                        }
                                        while (connection.inConnect)
                                        {
                                            Thread.Sleep(100);
                                        }
                                        Application.Current.Dispatcher.Invoke(new System.Action(() =>
                                        {
                                            AppCoordinator.DebugOutput("Connecting to server with current state " + connection.ConnectionState.ToString());
                                            ((ConnectPageViewModel)this.connectView.DataContext).ConnectPressed(true);
                                            autoconnectinprogress = false;
                                        }), System.Windows.Threading.DispatcherPriority.Background);
                                    });
                                }
                            }
                            else
                            {
                                ((ConnectPageViewModel)this.connectView.DataContext).SelectedServer = server;
                                ShowConnectView();
                            }
                        }
                    }
                    else
                    {
                        SettingsHelper.CurrentServer = server;
                    }
                };
                // Favorites are saved and every list section is re-raised, so the favorites,
                // recommended and recent sections refresh together.
                locationView.OnFavoritesChange += () =>
                {
                    SettingsHelper.SaveFavorites(viewModel.servers);
                    viewModel.OnPropertyChanged("Servers");
                    viewModel.OnPropertyChanged("FavoriteServers");
                    viewModel.OnPropertyChanged("RecommendedServers");
                    viewModel.OnPropertyChanged("RecentServers");
                    viewModel.OnPropertyChanged("NoResults");
                    viewModel.OnPropertyChanged("AllServers");
                };
                // Sections are built once the view model is set, then filled.
                locationView.InitializeSections();
                viewModel.updateSections();
            }
            welcomeWindow.Content = locationView;
            currentPage = locationView;
        }

        /// <summary>
        /// The settings page is built once, with navigation to its subpages and back to the connect
        /// page.
        /// </summary>
        public void ShowSettingsView()
        {
            if (settingsView == null)
            {
                SettingsViewModel settingsViewModel = new SettingsViewModel();
                settingsView = new SettingsPage();
                currentPages.Add(settingsView);
                settingsView.DataContext = settingsViewModel;
                settingsView.OnSupportClicked += () =>
                {
                    ShowSupportRequestView();
                };
                settingsView.OnBackClicked += () =>
                {
                    ShowConnectView();
                };
                settingsView.OnConnectionClicked += () =>
                {
                    ShowConnectionSettingsView();
                };
                settingsView.OnToolsClicked += () =>
                {
                    ShowToolsView();
                };
                settingsView.OnGeneralSettingsClicked += () =>
                {
                    ShowGeneralSettingsView();
                };
                settingsView.OnAboutClicked += () =>
                {
                    ShowAboutView();
                };
            }
            welcomeWindow.Content = settingsView;
        }

        /// <summary>
        /// The general settings page is built once. The prompt-change handler hides the reset box
        /// when all three prompts are on again and re-raises every prompt-related property; the
        /// reset button toggles the box.
        /// </summary>
        public void ShowGeneralSettingsView()
        {
            if (generalSettingsView == null)
            {
                GeneralSettingsViewModel generalSettingsViewModel = new GeneralSettingsViewModel();
                generalSettingsView = new GeneralSettingsPage();
                currentPages.Add(generalSettingsView);
                generalSettingsView.DataContext = generalSettingsViewModel;
                generalSettingsView.OnBackClicked += () =>
                {
                    ShowSettingsView();
                };
                SettingsHelper.OnPromptChanged += () =>
                {
                    if(SettingsHelper.PromptOnExit == true
                    && SettingsHelper.PromptOnServerSelect == true
                    && SettingsHelper.PromptOnFailedAttempts == true)
                    {
                        generalSettingsViewModel.promptsResetBox = false;
                    }
                    generalSettingsViewModel.OnPropertyChanged("ShowPromptsResetButton");
                    generalSettingsViewModel.OnPropertyChanged("PromptOnServerSelect");
                    generalSettingsViewModel.OnPropertyChanged("PromptOnFailedAttempts");
                    generalSettingsViewModel.OnPropertyChanged("PromptOnExit");
                    generalSettingsViewModel.OnPropertyChanged("ShowPromptOnServerSelect");
                    generalSettingsViewModel.OnPropertyChanged("ShowPromptOnFailedAttempts");
                    generalSettingsViewModel.OnPropertyChanged("ShowPromptOnExit");
                };
                generalSettingsView.OnResetPromptsClicked += () =>
                {
                    generalSettingsViewModel.promptsResetBox = !generalSettingsViewModel.promptsResetBox;
                    generalSettingsViewModel.OnPropertyChanged("ShowPromptsResetBox");
                };
            }
            welcomeWindow.Content = generalSettingsView;
        }

        /// <summary>
        /// The tools page is built once, with Back to settings and a link to the IP check.
        /// </summary>
        public void ShowToolsView()
        {
            if (toolsView == null)
            {
                toolsView = new ToolsPage();
                currentPages.Add(toolsView);
                toolsView.OnBackClicked += () =>
                {
                    ShowSettingsView();
                };
                toolsView.OnIPCheckClicked += () =>
                {
                    ShowIPCheckView();
                };
            }
            welcomeWindow.Content = toolsView;
        }

        /// <summary>
        /// The IP check page is built once, but GetPublicIP runs on every visit, so the shown
        /// address is fetched again each time. Debug and split-tunnel changes re-raise their
        /// properties.
        /// </summary>
        public void ShowIPCheckView()
        {
            if (ipcheckView == null)
            {
                ipcheckView = new IPCheckPage();
                currentPages.Add(ipcheckView);
                IPCheckViewModel ipcheckViewModel = new IPCheckViewModel();
                ipcheckView.DataContext = ipcheckViewModel;
                ipcheckView.OnBackClicked += () =>
                {
                    ShowToolsView();
                };
                ipcheckView.OnHomeClicked += () =>
                {
                    ShowConnectView();
                };
                SettingsHelper.OnDebugChanged += () =>
                {
                    ipcheckViewModel.OnPropertyChanged("DebugMode");
                };
                SettingsHelper.OnSplitTunnelingChanged += () =>
                {
                    ipcheckViewModel.OnPropertyChanged("SplitTunnelingWarning");
                };
            }
            ((IPCheckViewModel)ipcheckView.DataContext).GetPublicIP();
            welcomeWindow.Content = ipcheckView;
        }

        /// <summary>
        /// Awaits Task.Delay without holding a thread and then returns true; Sleep(500) completes
        /// after about half a second.
        /// </summary>
        public static async Task<bool> Sleep(int waittime)
        {
            await Task.Delay(waittime);
            return true;
        }

        /// <summary>
        /// The split-tunneling page is built once and given the connection state at that moment for
        /// its button; afterwards the state handler enables or disables the button.
        /// </summary>
        public void ShowSplitTunnelingView()
        {
            if (splitTunnelingView == null)
            {
                splitTunnelingView = new SplitTunnelingPage(connection.ConnectionState);
                currentPages.Add(splitTunnelingView);
                SplitTunnelingViewModel splitTunnelingViewModel = new SplitTunnelingViewModel();
                splitTunnelingView.DataContext = splitTunnelingViewModel;
                splitTunnelingView.OnBackClicked += () =>
                {
                    ShowConnectionSettingsView();
                };
                splitTunnelingView.OnAddApplicationClicked += splitTunnelingViewModel.AddApplication;
                splitTunnelingView.OnRemoveApplicationClicked += splitTunnelingViewModel.RemoveApplication;
                // Inverting or saving reloads the driver config only while connected with split
                // tunneling active; otherwise nothing is reloaded here.
                splitTunnelingViewModel.OnInvertedChanged += () =>
                {
                    if (connection.ConnectionState == ConnectionStates.Connected)
                    {
                        if (issplittunnel == true)
                        {
                            WFPWrapper.ReloadConfig();
                        }
                    }
                };
                splitTunnelingView.OnSaveClicked += () =>
                {
                    SettingsHelper.SaveSplitTunnelingSettings(splitTunnelingViewModel.Applications);
                    if (connection.ConnectionState == ConnectionStates.Connected)
                    {
                        if (issplittunnel == true)
                        {
                            WFPWrapper.ReloadConfig();
                        }
                    }
                };
            }
            welcomeWindow.Content = splitTunnelingView;
            currentPage = splitTunnelingView;
        }

        /// <summary>
        /// The About page is built once, and Back goes to the connect page when signed in,
        /// otherwise to the welcome view. The update check runs on a pool task: no version gives a
        /// failure dialog, the running version gives an up-to-date dialog, and any other version
        /// offers DownloadUpdate. Unlike the startup check, no skipped version is recorded.
        /// </summary>
        public void ShowAboutView()
        {
            if (aboutView == null)
            {
                AboutViewModel aboutViewModel = new AboutViewModel();
                aboutView = new AboutPage();
                currentPages.Add(aboutView);
                aboutView.DataContext = aboutViewModel;
                aboutView.OnBackClicked += () =>
                {
                    if (isUserSignedIn == true)
                    {
                        ShowConnectView();
                    } else
                    {
                        ShowWelcomeView();
                    }
                };
                aboutView.OnCheckUpdateClicked += () =>
                {
                    Task.Run(() =>
                    {
                        string releasenotes = "";
                        string ver = ApiManager.GetLatestVersion();

                        /// fetch release note
                        if (ver != "")
                        {
                            releasenotes = ApiManager.GetReleaseNotes(ver);
                        }

                        Application.Current.Dispatcher.Invoke(new System.Action(() =>
                        {
                            if (ver == "")
                            {
                                CustomDialog updateCheckNav = new CustomDialog(ValraTo.Resources.StaticStrings.UPDATE_CHECK_FAILED, ValraTo.Resources.StaticStrings.UPDATE_CHECK_TITLE, StaticStrings.STARTUP_OK, "", false, false, "", null, null, null, false, "");
                                updateCheckNav.Show();
                                updateCheckNav.Topmost = true;
                            }
                            else if (ver == App.GetVersionString())
                            {
                                CustomDialog updateCheckNav = new CustomDialog(ValraTo.Resources.StaticStrings.UPTODATE_MESSAGE, ValraTo.Resources.StaticStrings.UPDATE_CHECK_TITLE, StaticStrings.STARTUP_OK, "", false, false, "", null, null, null, false, "");
                                updateCheckNav.Show();
                                updateCheckNav.Topmost = true;
                            }
                            else
                            {
                                CustomDialog updateCheckNav = new CustomDialog(
                                    ValraTo.Resources.StaticStrings.NEW_UPDATE_AVAILABLE.Replace("[ver]", ver).Replace("{b}", "\n"),
                                    ValraTo.Resources.StaticStrings.UPDATE_CHECK_TITLE,
                                    ValraTo.Resources.StaticStrings.UPDATE_BUTTON,
                                    ValraTo.Resources.StaticStrings.UPDATE_SKIP_BUTTON,
                                    false,
                                    false, "",
                                    (bool ask) =>
                                    {
                                        DownloadUpdate();
                                    },
                                    null, null, true, releasenotes);
                                updateCheckNav.Show();
                                updateCheckNav.Topmost = true;
                            }
                        }), System.Windows.Threading.DispatcherPriority.Background);
                    });
                };
            }
            welcomeWindow.Content = aboutView;
            currentPage = aboutView;
        }

        /// <summary>
        /// The account page is built once. Sign-out clears isUserSignedIn, runs Exit(false) to
        /// disconnect and stop the refresh timer while keeping the tray and drivers, returns to the
        /// welcome view and removes the tray Connect and Settings entries.
        /// </summary>
        public void ShowAccountView()
        {
            if (accountView == null)
            {
                AccountViewModel accountViewModel = new AccountViewModel();
                accountView = new AccountPage();
                currentPages.Add(accountView);
                accountView.DataContext = accountViewModel;
                accountView.OnBackClicked += () =>
                {
                    ShowConnectView();
                };
                accountView.OnPasswordClicked += () =>
                {
                    ShowChangePasswordView();
                };
                accountView.OnSignOutClicked += () =>
                {
                    isUserSignedIn = false;
                    this.Exit(false);
                    ShowWelcomeView();
                    removeConnectedTrayMenuEntries();
                };
            }
            welcomeWindow.Content = accountView;
            currentPage = accountView;
        }

        /// <summary>
        /// The change-password page is built once. A failed save shows only the message; a
        /// successful one shows it with the link flag set and returns to the account page on OK.
        /// </summary>
        public void ShowChangePasswordView()
        {
            if (changePasswordView == null)
            {
                ChangePasswordViewModel changePasswordViewModel = new ChangePasswordViewModel();
                changePasswordView = new ChangePasswordPage();
                currentPages.Add(changePasswordView);
                changePasswordView.DataContext = changePasswordViewModel;
                changePasswordView.OnBackClicked += () =>
                {
                    ShowAccountView();
                };
                changePasswordView.OnSavePasswordClicked += changePasswordViewModel.SavePasswordClickedAsync;
                changePasswordViewModel.OnFailedPasswordSave += (string message) =>
                {
                    changePasswordView.ShowAlert(message, false, null, null, "Ok", "Cancel");
                };
                changePasswordViewModel.OnPasswordSave += (string message) =>
                {
                    changePasswordView.ShowAlert(message, true, () =>
                    {
                        ShowAccountView();
                    }, null, "Ok", "Cancel");
                };
            }
            welcomeWindow.Content = changePasswordView;
            currentPage = changePasswordView;
        }

        /// <summary>
        /// The support page is built once, and submitting runs on a pool task.
        /// </summary>
        public void ShowSupportRequestView()
        {
            if (supportRequestView == null)
            {
                SupportRequestViewModel supportRequestViewModel = new SupportRequestViewModel();
                supportRequestView = new SupportRequestPage();
                currentPages.Add(supportRequestView);
                supportRequestView.DataContext = supportRequestViewModel;
                supportRequestView.OnBackClicked += () =>
                {
                    ShowSettingsView();
                };
                // Submit uploads the optional zipped log and image first, drops empty upload
                // tokens, submits the ticket with the stored email and name, deletes the temporary
                // zip and shows the response; both buttons then go to the connect page. Success
                // and failure both reset the form fields and the ongoing flag on the UI thread.
                supportRequestView.OnSubmitClicked += () =>
                {
                    supportRequestViewModel.ReportSubmitOngoing = true;
                    Task.Run(async () =>
                    {
                        try
                        {
                            List<string> uploadTokens = new List<string>();
                            string zipfilepath = "";
                            if (supportRequestViewModel.AttachLog == true)
                            {
                                //// Attach log file
                                zipfilepath = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName) + "\\log.zip";
                                // The zip is created next to the executable with FileMode.Create,
                                // replacing any earlier one, and the log is stored in it as
                                // Log.txt.
                                using (FileStream zipToOpen = new FileStream(zipfilepath, FileMode.Create))
                                {
                                    using (var archive = new ZipArchive(zipToOpen, ZipArchiveMode.Create))
                                    {
                                        archive.CreateEntryFromFile(Log.path, "Log.txt");
                                    }
                                }
                                uploadTokens.Add(ApiManager.ZenDeskUpload(zipfilepath, "application/zip"));
                            }
                            if (supportRequestViewModel.AttachedImage.Length > 0)
                            {
                                // The image type is chosen by extension only: .png in any letter
                                // case is sent as PNG, and everything else as JPEG.
                                if (supportRequestViewModel.attachedImage.ToLower().EndsWith(".png"))
                                {
                                    uploadTokens.Add(ApiManager.ZenDeskUpload(supportRequestViewModel.attachedImage, "image/png"));
                                }
                                else //// all others jpg, jpeg -> jpeg
                                {
                                    uploadTokens.Add(ApiManager.ZenDeskUpload(supportRequestViewModel.attachedImage, "image/jpeg"));
                                }
                            }
                            //// remove empty entries
                            byte count = 0;
                            // Counting first sizes the array exactly: tokens of lengths 12 and 0
                            // give count 1 and a one-element array. A byte is enough, since at
                            // most two tokens are added here.
                            foreach(string item in uploadTokens)
                            {
                                if (item.Length > 0)
                                {
                                    count++;
                                }
                            }
                            string[] nonEmptyUploadTokens = new string[count];
                            count = 0;
                            foreach (string item in uploadTokens)
                            {
                                if (item.Length > 0)
                                {
                                    nonEmptyUploadTokens[count] = item;
                                    count++;
                                }
                            }
                            // Awaited, so the zip is deleted and the alert shown only after the
                            // ticket request completes.
                            string response = await ApiManager.ZenDeskSubmitTicket(SettingsHelper.Email, SettingsHelper.Fullname, supportRequestViewModel.Body, supportRequestViewModel.Subject, nonEmptyUploadTokens);
                            ////Delete temp log file
                            if (zipfilepath.Length > 0)
                            {
                                try
                                {
                                    File.Delete(zipfilepath);
                                }
                                catch { }
                            }
                            Application.Current.Dispatcher.Invoke(new System.Action(() =>
                            {
                                supportRequestView.ShowAlert(response, false, () =>
                                {
                                    ShowConnectView();
                                }, () =>
                                {
                                    ShowConnectView();
                                }, "Ok", "", false, false);
                                supportRequestViewModel.ReportSubmitOngoing = false;
                                supportRequestViewModel.Body = "";
                                supportRequestViewModel.Subject = "";
                                supportRequestViewModel.AttachedImage = "";
                            }), System.Windows.Threading.DispatcherPriority.Background);
                        }
                        catch (Exception e)
                        {
                            // Any exception from zipping, uploading or submitting lands here, and
                            // its message is appended to the fixed error text.
                            Application.Current.Dispatcher.Invoke(new System.Action(() =>
                            {
                                supportRequestView.ShowAlert(ValraTo.Resources.StaticStrings.ERROR_DURING_TICKET_SUBMIT + " " + e.Message, false, () =>
                                {
                                    ShowConnectView();
                                }, () =>
                                {
                                    ShowConnectView();
                                }, "Ok", "Cancel");
                                supportRequestViewModel.ReportSubmitOngoing = false;
                                supportRequestViewModel.Body = "";
                                supportRequestViewModel.Subject = "";
                                supportRequestViewModel.AttachedImage = "";
                            }), System.Windows.Threading.DispatcherPriority.Background);
                        }
                    });
                };
                // Attaching stores only the path; the file is read at submit time.
                supportRequestView.OnAttachImageClicked += (string imagePath) =>
                {
                    supportRequestViewModel.AttachedImage = imagePath;
                };
            }
            welcomeWindow.Content = supportRequestView;
            currentPage = supportRequestView;
        }

        /// <summary>
        /// The connection settings page is built once, and its driver check runs only at creation.
        /// </summary>
        public void ShowConnectionSettingsView()
        {
            if (connectionSettingsView == null)
            {
                ConnectionSettingsViewModel connectionSettingsViewModel = new ConnectionSettingsViewModel();
                connectionSettingsView = new ConnectionSettingsPage();
                currentPages.Add(connectionSettingsView);
                connectionSettingsView.DataContext = connectionSettingsViewModel;
                connectionSettingsView.OnSplitTunnelingClicked += () =>
                {
                    ShowSplitTunnelingView();
                };
                connectionSettingsView.OnVPNProtocolsClicked += () =>
                {
                    ShowConnectionProtocolView();
                };
                connectionSettingsView.OnBackClicked += () =>
                {
                    ShowSettingsView();
                };
                connectionSettingsView.CheckForDriver();
            }
            welcomeWindow.Content = connectionSettingsView;
            currentPage = connectionSettingsView;
        }

        /// <summary>
        /// The protocol page is built once. A protocol change is applied to the connection at once
        /// (StartPing also reads it), and the location list is rebuilt: the main page's if it was
        /// created, otherwise the mini page's.
        /// </summary>
        public void ShowConnectionProtocolView()
        {
            if (protocolPageView == null)
            {
                ProtocolPageViewModel viewModel = new ProtocolPageViewModel();
                protocolPageView = new ProtocolPage();
                currentPages.Add(protocolPageView);
                protocolPageView.DataContext = viewModel;
                protocolPageView.OnBackClicked += () =>
                {
                    ShowConnectionSettingsView();
                };
                viewModel.OnProtocolChange += (Protocols protocol) =>
                {
                    this.connection.CurrentProtocol = protocol;
                    if (locationView != null)
                    {
                        ((SelectLocationViewModel)locationView.DataContext).ReceiveServerUpdate();
                    }
                    else
                    {
                        if (miniLocationPage != null)
                        {
                            ((SelectLocationViewModel)miniLocationPage.DataContext).ReceiveServerUpdate();
                        }
                    }
                };
            }
            welcomeWindow.Content = protocolPageView;
            currentPage = protocolPageView;
        }
        /// <summary>
        /// Opens the sign-up site in the default browser; UseShellExecute must be true for a web
        /// address to open this way.
        /// </summary>
        public void GoToSignUp()
        {
            Process.Start(new ProcessStartInfo() { FileName = "https://www.vpnvendor.example/", UseShellExecute = true });
        }
    }

}
