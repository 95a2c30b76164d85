/*
 * Serves localized interface text through static properties that each look up their own key in one
 * shared dynamic store, and tells registered view models when that text changes. Callers register
 * through GetInstance or AddCaller. LoadLanguage writes key/value pairs into the store and then
 * calls NotifyAll. NotifyAll raises property-changed events on every registrant, then on the WPF
 * dispatcher it reapplies flow direction to the welcome window and current pages and retitles the
 * location sections given to SetSections. ToggleStringsLabels switches between showing each key in
 * place of its text and restoring values from the Strings class, then returns a description of the
 * UI culture. All state is static, so every caller shares one store and one registrant list.
 */
#region

using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Globalization;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using ValraTo.CustomControls;
using ValraTo.Extensions;

#endregion

namespace ValraTo.Resources
{
    /// <summary>
    /// The class has no instance members: the single object handed out by GetInstance is only
    /// something to return, and every read goes to the shared static store, so it always reflects
    /// the last LoadLanguage or toggle.
    /// </summary>
    public class StaticStrings
    {
        /// <summary>
        /// Created on the first GetInstance call and returned again by every later call.
        /// </summary>
        private static StaticStrings instance;
        /// <summary>
        /// Store keyed by the exact property names below. Each getter casts its entry with
        /// (string), so entries must hold strings or null for reads to succeed; ToggleStringsLabels
        /// writes object values from Strings properties into it.
        /// </summary>
        private static I18nStrings i18N = new I18nStrings();
        /// <summary>
        /// Every object here receives NotifyAll's events. AddCaller keeps it free of duplicates by
        /// Equals, and nothing in this class removes entries, so registrants stay referenced for as
        /// long as the process runs.
        /// </summary>
        private static List<INotify> registrants = new List<INotify>();

        /// <summary>
        /// Null until SetSections is called; NotifyAll retitles them only once the favorites
        /// section is set.
        /// </summary>
        private static LocationsSection SectionFavorites, SectionRecent, SectionRecommended;
        /// <summary>
        /// True while the store holds display text rather than key names. It starts true, so the
        /// first ToggleStringsLabels call replaces text with keys, and each call flips it
        /// afterwards.
        /// </summary>
        private static bool originalstrings = true;

        #region App Strings

        /// <summary>
        /// Each property does a fresh lookup on every read rather than caching, so reading it again
        /// after LoadLanguage or a toggle returns the new text. Every key here contains only
        /// capitals, digits and underscores, so all of them pass the filter in ToggleStringsLabels.
        /// </summary>
        public static string ABOUT_BUTTON => (string) i18N.GetValue("ABOUT_BUTTON");
        public static string ABOUT_TEXT => (string) i18N.GetValue("ABOUT_TEXT");
        public static string ACCOUNT_BUTTON => (string) i18N.GetValue("ACCOUNT_BUTTON");
        public static string APP_MIMIMIZE_DO_NOT_ASK_AGAIN => (string) i18N.GetValue("APP_MIMIMIZE_DO_NOT_ASK_AGAIN");
        public static string APP_MINIMIZE_EXIT_BTN => (string) i18N.GetValue("APP_MINIMIZE_EXIT_BTN");
        public static string APP_MINIMIZE_MINIMIZE_BTN => (string) i18N.GetValue("APP_MINIMIZE_MINIMIZE_BTN");
        public static string APP_MINIMIZE_NOTICE => (string) i18N.GetValue("APP_MINIMIZE_NOTICE");
        public static string APP_MINIMIZE_TITLE => (string) i18N.GetValue("APP_MINIMIZE_TITLE");
        public static string APPLICATION_LIST_ADD => (string) i18N.GetValue("APPLICATION_LIST_ADD");
        public static string APPLICATION_LIST_BROWSE => (string) i18N.GetValue("APPLICATION_LIST_BROWSE");
        public static string APPLICATION_LIST_BROWSERS => (string) i18N.GetValue("APPLICATION_LIST_BROWSERS");
        public static string APPLICATION_LIST_CANCEL => (string) i18N.GetValue("APPLICATION_LIST_CANCEL");
        public static string APPLICATION_LIST_RECENT => (string) i18N.GetValue("APPLICATION_LIST_RECENT");
        public static string APPLICATION_LIST_REMOVE => (string) i18N.GetValue("APPLICATION_LIST_REMOVE");
        public static string APPLICATION_LIST_RUNNING => (string) i18N.GetValue("APPLICATION_LIST_RUNNING");
        public static string APPLICATION_QUICK_LAUNCH => (string) i18N.GetValue("APPLICATION_QUICK_LAUNCH");
        public static string ATTACH_IMAGE_LABEL => (string) i18N.GetValue("ATTACH_IMAGE_LABEL");
        public static string ATTACH_LOGS_LABEL => (string) i18N.GetValue("ATTACH_LOGS_LABEL");
        public static string AUTO_CONNECT_CONNECT_BTN => (string) i18N.GetValue("AUTO_CONNECT_CONNECT_BTN");
        public static string AUTO_CONNECT_DO_NOT_ASK_AGAIN => (string) i18N.GetValue("AUTO_CONNECT_DO_NOT_ASK_AGAIN");
        public static string AUTO_CONNECT_DO_NOT_CONNECT_BTN => (string) i18N.GetValue("AUTO_CONNECT_DO_NOT_CONNECT_BTN");
        public static string AUTO_CONNECT_IS_CONNECTED_NOTICE => (string) i18N.GetValue("AUTO_CONNECT_IS_CONNECTED_NOTICE");
        public static string AUTO_CONNECT_IS_CONNECTING_NOTICE => (string) i18N.GetValue("AUTO_CONNECT_IS_CONNECTING_NOTICE");
        public static string AUTO_CONNECT_TITLE => (string) i18N.GetValue("AUTO_CONNECT_TITLE");
        public static string AUTOCONNECT_ON_SERVER_SELECT => (string) i18N.GetValue("AUTOCONNECT_ON_SERVER_SELECT");
        public static string BACK_BUTTON => (string) i18N.GetValue("BACK_BUTTON");
        public static string BODY_HINT => (string) i18N.GetValue("BODY_HINT");
        public static string BULLET_SHIELD_DESCRIPTION => (string) i18N.GetValue("BULLET_SHIELD_DESCRIPTION");
        public static string BULLET_SHIELD_LABEL => (string) i18N.GetValue("BULLET_SHIELD_LABEL");
        public static string CANNOT_CHANGE_WHILE_CONNECTED => (string) i18N.GetValue("CANNOT_CHANGE_WHILE_CONNECTED");
        public static string CANNOT_CONNECT_TO_API => (string) i18N.GetValue("CANNOT_CONNECT_TO_API");
        public static string CHANGE_PASSWORD => (string) i18N.GetValue("CHANGE_PASSWORD");
        public static string CHECK_FOR_UPDATES => (string) i18N.GetValue("CHECK_FOR_UPDATES");
        public static string CHECK_IP_TITLE => (string) i18N.GetValue("CHECK_IP_TITLE");
        public static string COMMUNICATION_ERROR => (string) i18N.GetValue("COMMUNICATION_ERROR");
        public static string CONNECT_ON_STARTUP => (string) i18N.GetValue("CONNECT_ON_STARTUP");

        public static string CONNECTION_FAILED_ALERT_CHANGE_LOCATION_BUTTON
            => (string) i18N.GetValue("CONNECTION_FAILED_ALERT_CHANGE_LOCATION_BUTTON");

        public static string CONNECTION_FAILED_ALERT_CHANGE_PROTOCOL_BUTTON
            => (string) i18N.GetValue("CONNECTION_FAILED_ALERT_CHANGE_PROTOCOL_BUTTON");

        public static string CONNECTION_FAILED_RETRY_NOT_APPLICABLE
            => (string) i18N.GetValue("CONNECTION_FAILED_RETRY_NOT_APPLICABLE");

        public static string CONNECTION_LABEL => (string) i18N.GetValue("CONNECTION_LABEL");
        public static string CONNECTION_RETRY_FAILED_MESSAGE => (string) i18N.GetValue("CONNECTION_RETRY_FAILED_MESSAGE");
        public static string CONNECTION_RETRY_TRY_COUNT => (string) i18N.GetValue("CONNECTION_RETRY_TRY_COUNT");
        public static string CONNECTION_RETRY_WAIT_MESSAGE => (string) i18N.GetValue("CONNECTION_RETRY_WAIT_MESSAGE");
        public static string CONNETION_FAILED_DO_NOT_SHOW_AGAIN => (string) i18N.GetValue("CONNETION_FAILED_DO_NOT_SHOW_AGAIN");
        public static string CONTACT_SUPPORT => (string) i18N.GetValue("CONTACT_SUPPORT");
        public static string CRASH_REPORT_SEND_FAIL => (string) i18N.GetValue("CRASH_REPORT_SEND_FAIL");
        public static string CRASH_REPORT_SEND_SUCCESS => (string) i18N.GetValue("CRASH_REPORT_SEND_SUCCESS");
        public static string CURRENT_APPLICATION_VERSION => (string) i18N.GetValue("CURRENT_APPLICATION_VERSION");
        public static string DONT_HAVE_AN_ACCOUNT => (string) i18N.GetValue("DONT_HAVE_AN_ACCOUNT");
        public static string DRIVER_NOT_INSTALLED => (string) i18N.GetValue("DRIVER_NOT_INSTALLED");
        public static string EMAIL_LABEL => (string) i18N.GetValue("EMAIL_LABEL");
        public static string EMAIL_PLACEHOLDER => (string) i18N.GetValue("EMAIL_PLACEHOLDER");
        public static string ERROR_DURING_TICKET_SUBMIT => (string) i18N.GetValue("ERROR_DURING_TICKET_SUBMIT");
        public static string FILTER_ALL_CATEGORIES => (string) i18N.GetValue("FILTER_ALL_CATEGORIES");
        public static string FILTER_ALLSERVERS => (string) i18N.GetValue("FILTER_ALLSERVERS");
        public static string FILTER_BY_CATEGORY => (string) i18N.GetValue("FILTER_BY_CATEGORY");
        public static string FILTER_FAVORITES => (string) i18N.GetValue("FILTER_FAVORITES");
        public static string FILTER_SHOW => (string) i18N.GetValue("FILTER_SHOW");
        public static string FORGOT_PASSWORD => (string) i18N.GetValue("FORGOT_PASSWORD");
        public static string GENERAL_LABEL => (string) i18N.GetValue("GENERAL_LABEL");
        public static string HOME_BUTTON => (string) i18N.GetValue("HOME_BUTTON");
        public static string INVERTED_MODE_DESCRIPTION => (string) i18N.GetValue("INVERTED_MODE_DESCRIPTION");
        public static string INVERTED_MODE_LABEL => (string) i18N.GetValue("INVERTED_MODE_LABEL");
        public static string KILL_SWITCH_DESCRIPTION => (string) i18N.GetValue("KILL_SWITCH_DESCRIPTION");
        public static string KILL_SWITCH_LABEL => (string) i18N.GetValue("KILL_SWITCH_LABEL");
        public static string KILL_SWITCH_NOTICE => (string) i18N.GetValue("KILL_SWITCH_NOTICE");
        public static string MINIMIZE_ON_EXIT => (string) i18N.GetValue("MINIMIZE_ON_EXIT");
        public static string MINIMIZED_TO_TRAY_BALLON => (string) i18N.GetValue("MINIMIZED_TO_TRAY_BALLON");
        public static string NEW_PASSWORD_PLACEHOLDER => (string) i18N.GetValue("NEW_PASSWORD_PLACEHOLDER");
        public static string NO_ACCOUNT => (string) i18N.GetValue("NO_ACCOUNT");
        public static string NO_SERVERS_MATCH_CURRENT_FILTER => (string) i18N.GetValue("NO_SERVERS_MATCH_CURRENT_FILTER");
        public static string NO_SUBSCRIPTION => (string) i18N.GetValue("NO_SUBSCRIPTION");
        public static string ONLY_ONE_INSTANCE_ALLOWED => (string) i18N.GetValue("ONLY_ONE_INSTANCE_ALLOWED");
        public static string OPENVPN_TRANSPORT => (string) i18N.GetValue("OPENVPN_TRANSPORT");
        public static string PASSWORD_CONFIRM_PLACEHOLDER => (string) i18N.GetValue("PASSWORD_CONFIRM_PLACEHOLDER");
        public static string PASSWORD_LABEL => (string) i18N.GetValue("PASSWORD_LABEL");
        public static string PASSWORD_PLACEHOLDER => (string) i18N.GetValue("PASSWORD_PLACEHOLDER");
        public static string PASSWORD_SAVE_FAILED => (string) i18N.GetValue("PASSWORD_SAVE_FAILED");
        public static string PASSWORD_SAVE_SUCCESS => (string) i18N.GetValue("PASSWORD_SAVE_SUCCESS");
        public static string PHONE_NUMBER => (string) i18N.GetValue("PHONE_NUMBER");
        public static string PING_TIME => (string) i18N.GetValue("PING_TIME");
        public static string PLAN_LABEL => (string) i18N.GetValue("PLAN_LABEL");
        public static string PROMPT_ON_AUTOCONNECT_IF_CONNECTED => (string) i18N.GetValue("PROMPT_ON_AUTOCONNECT_IF_CONNECTED");
        public static string PROMPT_ON_CONNECTION_RETRY_FAIL => (string) i18N.GetValue("PROMPT_ON_CONNECTION_RETRY_FAIL");
        public static string PROMPT_ON_MINIMIZE => (string) i18N.GetValue("PROMPT_ON_MINIMIZE");
        public static string PUBLIC_IP_LABEL => (string) i18N.GetValue("PUBLIC_IP_LABEL");
        public static string PUBLIC_IP_PROTECTED_NOTICE => (string) i18N.GetValue("PUBLIC_IP_PROTECTED_NOTICE");
        public static string RELEASE_NOTES => (string) i18N.GetValue("RELEASE_NOTES");
        public static string RESET_PROMPT => (string) i18N.GetValue("RESET_PROMPT");
        public static string SAVE_PASSWORD => (string) i18N.GetValue("SAVE_PASSWORD");
        public static string SEARCH_FOR_LOCATION_HINT => (string) i18N.GetValue("SEARCH_FOR_LOCATION_HINT");
        public static string SELECT_LOCATION => (string) i18N.GetValue("SELECT_LOCATION");
        public static string SERVER_LIST_FETCH_FAILED => (string) i18N.GetValue("SERVER_LIST_FETCH_FAILED");
        public static string SERVER_UNAVAILABLE => (string) i18N.GetValue("SERVER_UNAVAILABLE");
        public static string SETTINGS_BUTTON => (string) i18N.GetValue("SETTINGS_BUTTON");
        public static string SIGN_IN => (string) i18N.GetValue("SIGN_IN");
        public static string SIGN_OUT => (string) i18N.GetValue("SIGN_OUT");
        public static string SIGN_UP => (string) i18N.GetValue("SIGN_UP");
        public static string SOMETHING_WENT_WRONG => (string) i18N.GetValue("SOMETHING_WENT_WRONG");
        public static string SPLIT_TUNNELING_DESCRIPTION => (string) i18N.GetValue("SPLIT_TUNNELING_DESCRIPTION");
        public static string SPLIT_TUNNELING_LABEL => (string) i18N.GetValue("SPLIT_TUNNELING_LABEL");

        public static string SPLIT_TUNNELING_NAV_BUTTON_DESCRIPTION
            => (string) i18N.GetValue("SPLIT_TUNNELING_NAV_BUTTON_DESCRIPTION");

        public static string START_CONTACT_SUPPORT => (string) i18N.GetValue("START_CONTACT_SUPPORT");
        public static string START_WITH_WINDOWS => (string) i18N.GetValue("START_WITH_WINDOWS");
        public static string STARTUP_CANCEL => (string) i18N.GetValue("STARTUP_CANCEL");
        public static string STARTUP_NO_SERVICE => (string) i18N.GetValue("STARTUP_NO_SERVICE");
        public static string STARTUP_OK => (string) i18N.GetValue("STARTUP_OK");
        public static string STARTUP_OPEN_WEBSITE => (string) i18N.GetValue("STARTUP_OPEN_WEBSITE");
        public static string STARTUP_UNDETERMINED_ERROR => (string) i18N.GetValue("STARTUP_UNDETERMINED_ERROR");
        public static string STATE_CONNECTED_TEXT => (string) i18N.GetValue("STATE_CONNECTED_TEXT");
        public static string STATE_CONNECTING_TEXT => (string) i18N.GetValue("STATE_CONNECTING_TEXT");
        public static string STATE_DISCONNECTED_TEXT => (string) i18N.GetValue("STATE_DISCONNECTED_TEXT");
        public static string STATE_DISCONNECTING_TEXT => (string) i18N.GetValue("STATE_DISCONNECTING_TEXT");
        public static string STATUS => (string) i18N.GetValue("STATUS");
        public static string STATUS_CONNECTED => (string) i18N.GetValue("STATUS_CONNECTED");
        public static string STATUS_CONNECTING => (string) i18N.GetValue("STATUS_CONNECTING");
        public static string STATUS_DISCONNECTED => (string) i18N.GetValue("STATUS_DISCONNECTED");
        public static string STATUS_NO_CONNECTION => (string) i18N.GetValue("STATUS_NO_CONNECTION");
        public static string SUBJECT_LABEL => (string) i18N.GetValue("SUBJECT_LABEL");
        public static string SUPPORT_LABEL => (string) i18N.GetValue("SUPPORT_LABEL");
        public static string SUPPORT_TICKET_SEND_FAIL => (string) i18N.GetValue("SUPPORT_TICKET_SEND_FAIL");
        public static string SUPPORT_TICKET_SEND_SUCCESS => (string) i18N.GetValue("SUPPORT_TICKET_SEND_SUCCESS");
        public static string TAP_ADPATER_NOT_INSTALLED => (string) i18N.GetValue("TAP_ADPATER_NOT_INSTALLED");
        public static string THEME_LABEL => (string) i18N.GetValue("THEME_LABEL");
        public static string TOOLS_LABEL => (string) i18N.GetValue("TOOLS_LABEL");
        public static string TRAY_MENU_CANCEL_CONNECTION => (string) i18N.GetValue("TRAY_MENU_CANCEL_CONNECTION");
        public static string TRAY_MENU_CONNECT => (string) i18N.GetValue("TRAY_MENU_CONNECT");
        public static string TRAY_MENU_DISCONNECT => (string) i18N.GetValue("TRAY_MENU_DISCONNECT");
        public static string TRAY_MENU_EXIT => (string) i18N.GetValue("TRAY_MENU_EXIT");
        public static string TRAY_MENU_MAXIMIZE => (string) i18N.GetValue("TRAY_MENU_MAXIMIZE");
        public static string TRAY_MENU_MINIMIZE => (string) i18N.GetValue("TRAY_MENU_MINIMIZE");
        public static string TRAY_MENU_SETTINGS => (string) i18N.GetValue("TRAY_MENU_SETTINGS");
        public static string UNHANDLED_EXCEPTION => (string) i18N.GetValue("UNHANDLED_EXCEPTION");
        public static string UNHANDLED_EXCEPTION_TITLE => (string) i18N.GetValue("UNHANDLED_EXCEPTION_TITLE");
        public static string VPN_PROTOCOL => (string) i18N.GetValue("VPN_PROTOCOL");
        public static string WELCOME_SLOGAN => (string) i18N.GetValue("WELCOME_SLOGAN");
        public static string WELCOME_TOVALRATO => (string) i18N.GetValue("WELCOME_TOVALRATO");
        public static string APPLICATION_LIST_SAVE => (string) i18N.GetValue("APPLICATION_LIST_SAVE");
        public static string SERVERS_RECOMMENDED => (string) i18N.GetValue("SERVERS_RECOMMENDED");
        public static string SERVERS_FAVORITES => (string) i18N.GetValue("SERVERS_FAVORITES");
        public static string SERVERS_RECENT => (string) i18N.GetValue("SERVERS_RECENT");
        public static string SERVERS_ALL => (string)i18N.GetValue("SERVERS_ALL");
        public static string OPEN_VALRATO => (string)i18N.GetValue("OPEN_VALRATO");
        public static string UPTODATE_MESSAGE => (string)i18N.GetValue("UPTODATE_MESSAGE");
        public static string UPDATE_CHECK_TITLE => (string)i18N.GetValue("UPDATE_CHECK_TITLE");
        public static string NEW_UPDATE_AVAILABLE => (string)i18N.GetValue("NEW_UPDATE_AVAILABLE");
        public static string PUBLIC_IP_NOTFOUND => (string)i18N.GetValue("PUBLIC_IP_NOTFOUND");
        public static string SPLIT_TUNNELING_ON_WARNING => (string)i18N.GetValue("SPLIT_TUNNELING_ON_WARNING");
        public static string IP_PROTECTED_MESSAGE => (string)i18N.GetValue("IP_PROTECTED_MESSAGE");
        public static string UPDATE_CHECK_FAILED => (string)i18N.GetValue("UPDATE_CHECK_FAILED");
        public static string UPDATE_BUTTON => (string)i18N.GetValue("UPDATE_BUTTON");
        public static string UPDATE_SKIP_BUTTON => (string)i18N.GetValue("UPDATE_SKIP_BUTTON");
        public static string NEW_UPDATE_MESSAGE2 => (string)i18N.GetValue("NEW_UPDATE_MESSAGE2");
        public static string UPDATE_INSTALL_TITLE => (string)i18N.GetValue("UPDATE_INSTALL_TITLE");
        public static string UPDATE_INSTALL_BUTTON => (string)i18N.GetValue("UPDATE_INSTALL_BUTTON");
        public static string UPDATE_INSTALL_CANCEL => (string)i18N.GetValue("UPDATE_INSTALL_CANCEL");
        public static string UPDATE_DOWNLOAD_FAILED => (string)i18N.GetValue("UPDATE_DOWNLOAD_FAILED");
        public static string UPDATE_DOWNLOAD_TITLE => (string)i18N.GetValue("UPDATE_DOWNLOAD_TITLE");
        public static string NEW_UPDATE_AVAILABLE2 => (string)i18N.GetValue("NEW_UPDATE_AVAILABLE2");
        public static string UPDATE_SKIP_CHECKBOXMESSAGE => (string)i18N.GetValue("UPDATE_SKIP_CHECKBOXMESSAGE");
        public static string LANGUAGE => (string)i18N.GetValue("LANGUAGE");
        public static string BUTTON_SUPPORT_REQUEST_SUBMIT => (string)i18N.GetValue("BUTTON_SUPPORT_REQUEST_SUBMIT");
        public static string COUNTRY_LABEL => (string)i18N.GetValue("COUNTRY_LABEL");
        public static string CITY_LABEL => (string)i18N.GetValue("CITY_LABEL");
        public static string IP_CHECK_TRY_AGAIN => (string)i18N.GetValue("IP_CHECK_TRY_AGAIN");
        public static string IP_CHECK_FAILED => (string)i18N.GetValue("IP_CHECK_FAILED");
        public static string LOCATIONS_COUNT_LABEL => (string)i18N.GetValue("LOCATIONS_COUNT_LABEL");
        public static string LOCATIONS_COUNT_LABEL_SINGLE => (string)i18N.GetValue("LOCATIONS_COUNT_LABEL_SINGLE");
        /// <summary>
        /// These ten keys are read like any other entry and take part in the label toggle the same
        /// way.
        /// </summary>
        public static string NUMBER_0 => (string)i18N.GetValue("NUMBER_0");
        public static string NUMBER_1 => (string)i18N.GetValue("NUMBER_1");
        public static string NUMBER_2 => (string)i18N.GetValue("NUMBER_2");
        public static string NUMBER_3 => (string)i18N.GetValue("NUMBER_3");
        public static string NUMBER_4 => (string)i18N.GetValue("NUMBER_4");
        public static string NUMBER_5 => (string)i18N.GetValue("NUMBER_5");
        public static string NUMBER_6 => (string)i18N.GetValue("NUMBER_6");
        public static string NUMBER_7 => (string)i18N.GetValue("NUMBER_7");
        public static string NUMBER_8 => (string)i18N.GetValue("NUMBER_8");
        public static string NUMBER_9 => (string)i18N.GetValue("NUMBER_9");

        #endregion


        /// <summary>
        /// Only stores the references. NotifyAll checks only SectionFavorites for null and then
        /// sets Title on all three, so the three sections are expected to be supplied together and
        /// non-null; calling this again replaces the earlier set.
        /// </summary>
        public static void SetSections(LocationsSection secFavorites, LocationsSection secRecent, LocationsSection secRecommended)
        {
            SectionFavorites = secFavorites;
            SectionRecent = secRecent;
            SectionRecommended = secRecommended;
        }

        /// <summary>
        /// Runs after every language load or label toggle. Notifications to view models happen
        /// synchronously on the calling thread; the flow-direction and section-title updates are
        /// queued to the UI thread and may run after this method returns.
        /// </summary>
        private static void NotifyAll()
        {
            // Every registrant gets "AppStrings". Each one sits inside its own try, so an
            // exception from one handler is swallowed and the remaining registrants are still
            // notified.
            foreach (var registrant in registrants)
                try
                {
                    registrant.OnPropertyChanged("AppStrings");
                    // The match uses the simple runtime type name as a string, so renaming that
                    // class, or a subclass with another name, stops these extra notifications with
                    // no compile error.
                    if (registrant.GetType().Name == "AboutViewModel")
                    {
                        registrant.OnPropertyChanged("AboutText");
                        registrant.OnPropertyChanged("PhoneNumber");
                        registrant.OnPropertyChanged("GetVersion");
                    }
                    // Connect-page view models also re-raise their connection state so that its
                    // displayed text is read again in the new language.
                    if (registrant.GetType().Name == "ConnectPageViewModel") registrant.OnPropertyChanged("ConnectionState");
                }
                catch
                {
                    // ignored
                }

            // Task.Run starts a pool thread that blocks in Dispatcher.Invoke until the UI thread
            // runs the delegate at Background priority. UI objects are therefore touched only on
            // the dispatcher thread, and NotifyAll does not wait. An exception inside the delegate
            // faults the task rather than reaching NotifyAll's caller.
            Task.Run(() => Application.Current.Dispatcher.Invoke(delegate
            {
                // Read when the delegate runs, not when NotifyAll was called, so it reflects the
                // setting at that moment.
                var direction = SettingsHelper.Pagedirection;
                // The welcome window must exist when this runs, and it is set before the pages so
                // that it changes even if the page list is empty.
                AppCoordinator.welcomeWindow.FlowDirection = direction;

                foreach (var p in AppCoordinator.currentPages) p.FlowDirection = direction;
            }, DispatcherPriority.Background));

            // The null check happens at call time on the calling thread. The titles are read
            // inside the delegate through the properties, so they pick up the text just written to
            // the store.
            if (SectionFavorites != null)
                Task.Run(() => Application.Current.Dispatcher.Invoke(delegate
                {
                    SectionFavorites.Title = SERVERS_FAVORITES;
                    SectionRecommended.Title = SERVERS_RECOMMENDED;
                    SectionRecent.Title = SERVERS_RECENT;
                }, DispatcherPriority.Background));
        }

        /// <summary>
        /// Linear scan with Equals, so registering the same object twice leaves one entry, and n
        /// registrants cost n comparisons. A null caller is not rejected: it is added, and in
        /// NotifyAll its call throws inside the try and is skipped.
        /// </summary>
        public static void AddCaller(INotify caller)
        {
            var add = true;
            foreach (var registrant in registrants)
                if (registrant.Equals(caller))
                {
                    add = false;
                    break;
                }

            if (add) registrants.Add(caller);
        }

        /// <summary>
        /// Creates the shared instance on the first call and registers the caller on every call.
        /// Repeated calls from the same caller return the same object and do not add duplicates.
        /// </summary>
        public static StaticStrings GetInstance(INotify caller)
        {
            if (instance == null) instance = new StaticStrings();
            AddCaller(caller);

            return instance;
        }

        /// <summary>
        /// Entries are written in list order, so a duplicate key ends with its last value. Keys
        /// absent from the list keep their previous text, so a partial list leaves a mix of old and
        /// new strings. An empty list changes nothing, but the method still notifies every
        /// registrant and refreshes the UI.
        /// </summary>
        public static void LoadLanguage(List<KeyValuePair<string, string>> strings)
        {
            foreach (var item in strings) i18N.SetValue(item.Key, item.Value);

            NotifyAll();
        }

        /// <summary>
        /// Only the store is changed here; the returned text describes the culture and does not
        /// depend on which state the toggle ends in.
        /// </summary>
        public static string ToggleStringsLabels()
        {
            var names = new List<string>();
            // Key names are gathered into a separate list before any SetValue, so the store is not
            // written while its member names are being enumerated.
            foreach (var member in i18N.GetDynamicMemberNames())
            {
                // Matches only capitals, digits and underscores from start to end. For example,
                // "ABOUT_BUTTON" and "NUMBER_0" match and "AboutText" does not. Because of the *,
                // an empty name would also match.
                var isAllCaps = Regex.IsMatch(member, "^[A-Z0-9_]*$");

                // Keys whose value is null are skipped, so entries never loaded stay null in both
                // directions of the toggle.
                if (isAllCaps && i18N.GetValue(member) != null) names.Add(member);
            }

            foreach (var str in names)
            {
                // In label mode each entry becomes its own key, so ABOUT_BUTTON then reads back as
                // the text "ABOUT_BUTTON".
                if (originalstrings)
                {
                    i18N.SetValue(str, str);
                }
                else
                {
                    // Restores by searching the public properties of Strings for the same name and
                    // reading the static value. The restored text is whatever Strings returns now,
                    // not necessarily what the last LoadLanguage supplied. A key with no matching
                    // property keeps showing its key name.
                    foreach (var o in typeof(Strings).GetProperties())
                    {
                        if (o.Name == str)
                        {
                            i18N.SetValue(str, o.GetValue(null));
                            break;
                        }
                    }
                }
            }

            // Flipped only after all entries are rewritten, so the next call does the opposite.
            // NotifyAll then pushes the changed text to registrants and section titles.
            originalstrings = !originalstrings;
            NotifyAll();

            // Builds a newline-separated report of the current UI culture, one "Label: value" line
            // per property after a heading line.
            const string spacer = "\n";
            var localeinfo = "System locale information" + spacer;
            var info = CultureInfo.CurrentUICulture;

            localeinfo += "EnglishName: " + info.EnglishName + spacer;
            localeinfo += "Name: " + info.Name + spacer;
            localeinfo += "NativeName: " + info.NativeName + spacer;
            // The parent's Name is the neutral culture; for example, "en-US" gives "en". For a
            // culture that is already neutral the parent is the invariant culture, whose Name is
            // empty, so this line ends right after "Parent: ".
            localeinfo += "Parent: " + info.Parent.Name + spacer;

            // The report ends with a trailing newline because every line, including the last,
            // appends the spacer.
            return localeinfo;
        }
    }
}
