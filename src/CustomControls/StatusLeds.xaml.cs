/*
 * Sets three indicator brushes, Color1 to Color3, from either a connection state or a signal
 * level. Both properties share one change callback that branches on the property name. Settled
 * states (Disconnected, Error, Connected) stop any animation and paint all three lights one
 * colour. Connecting and Disconnecting grey the lights and start a System.Timers.Timer that steps
 * through a four-frame fill pattern every 350 ms. Timer ticks run off the UI thread, so each frame
 * is passed to the application dispatcher before the brushes are set.
 */
using System;
using System.Threading.Tasks;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ValraTo.VPN;

namespace ValraTo.CustomControls
{
    /// <summary>
    /// Interaction logic for StatusLeds.xaml
    /// </summary>
    public partial class StatusLeds : UserControl
    {
        #region Properties
        /// <summary>
        /// Level and ConnectionStatus register the same callback. WPF calls it only when the
        /// effective value changes, so assigning the current value again repaints nothing.
        /// </summary>
        public static readonly DependencyProperty level = DependencyProperty.Register("Level", typeof(byte), typeof(StatusLeds), new PropertyMetadata((byte)0, new PropertyChangedCallback(OnDependencyChanged)));
        public static readonly DependencyProperty connectionStatus = DependencyProperty.Register("ConnectionStatus", typeof(ConnectionStates), typeof(StatusLeds), new PropertyMetadata(ConnectionStates.Disconnected, new PropertyChangedCallback(OnDependencyChanged)));
        /// <summary>
        /// The default brush is looked up in the application resources once, when the class's
        /// static fields are initialised, and is shared by every instance.
        /// </summary>
        public static readonly DependencyProperty color1 = DependencyProperty.Register("Color1", typeof(Brush), typeof(StatusLeds), new PropertyMetadata(Application.Current.Resources["StatusDisconnected"]));
        public static readonly DependencyProperty color2 = DependencyProperty.Register("Color2", typeof(Brush), typeof(StatusLeds), new PropertyMetadata(Application.Current.Resources["StatusDisconnected"]));
        public static readonly DependencyProperty color3 = DependencyProperty.Register("Color3", typeof(Brush), typeof(StatusLeds), new PropertyMetadata(Application.Current.Resources["StatusDisconnected"]));
        /// <summary>
        /// Replaced on each startAnimation; stopAnimation disposes it but leaves the reference in
        /// place.
        /// </summary>
        private System.Timers.Timer animTimer = null;
        /// <summary>
        /// Frame index from 0 to 3 of the running animation, advanced on the timer thread after
        /// each frame.
        /// </summary>
        private int animStep = 0;
        /// <summary>
        /// Set by this control's latest startAnimation: its frames use StatusConnected (true) or
        /// BVYellow (false).
        /// </summary>
        private bool animconnecting = true;


        /// <summary>
        /// Branches on e.Property.Name because both registered properties route here; the sender is
        /// the StatusLeds whose value changed.
        /// </summary>
        private static void OnDependencyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var SL = (StatusLeds)sender;
            if (e.Property.Name == "ConnectionStatus")
            {
                // The timer is stopped before painting so later ticks do not cycle over the final
                // colours. Error is shown the same way as Disconnected.
                if (SL.ConnectionStatus == ConnectionStates.Disconnected)
                {
                    SL.stopAnimation();
                    SL.Color1 = Application.Current.Resources["StatusDisconnected"] as Brush;
                    SL.Color2 = Application.Current.Resources["StatusDisconnected"] as Brush;
                    SL.Color3 = Application.Current.Resources["StatusDisconnected"] as Brush;
                }
                else if (SL.ConnectionStatus == ConnectionStates.Error)
                {
                    SL.stopAnimation();
                    SL.Color1 = Application.Current.Resources["StatusDisconnected"] as Brush;
                    SL.Color2 = Application.Current.Resources["StatusDisconnected"] as Brush;
                    SL.Color3 = Application.Current.Resources["StatusDisconnected"] as Brush;
                }
                else if (SL.ConnectionStatus == ConnectionStates.Connected)
                {
                    SL.stopAnimation();
                    SL.Color1 = Application.Current.Resources["StatusConnected"] as Brush;
                    SL.Color2 = Application.Current.Resources["StatusConnected"] as Brush;
                    SL.Color3 = Application.Current.Resources["StatusConnected"] as Brush;
                }
                else if (SL.ConnectionStatus == ConnectionStates.Connecting)
                {
                    // The lights are greyed first; the first tick, 350 ms later, shows frame 0
                    // with one light in StatusConnected.
                    SL.Color1 = Application.Current.Resources["BVGrey"] as Brush;
                    SL.Color2 = Application.Current.Resources["BVGrey"] as Brush;
                    SL.Color3 = Application.Current.Resources["BVGrey"] as Brush;
                    SL.startAnimation(true);
                }
                else if (SL.ConnectionStatus == ConnectionStates.Disconnecting)
                {
                    // Same as Connecting but passes false, so the frames use BVYellow.
                    SL.Color1 = Application.Current.Resources["BVGrey"] as Brush;
                    SL.Color2 = Application.Current.Resources["BVGrey"] as Brush;
                    SL.Color3 = Application.Current.Resources["BVGrey"] as Brush;
                    SL.startAnimation(false);
                }
            }
            else if (
                e.Property.Name == "Level")
            {
                // Maps the level to how many lights are lit from the first: 0 none, 1 the first, 2
                // the first two, and any value from 3 to 255 all three. A Level change does not
                // stop a running animation, so the next tick paints over it.
                switch (SL.Level)
                {
                    case 0:
                        SL.Color1 = Application.Current.Resources["BVGrey"] as Brush;
                        SL.Color2 = Application.Current.Resources["BVGrey"] as Brush;
                        SL.Color3 = Application.Current.Resources["BVGrey"] as Brush;
                        break;
                    case 1:
                        SL.Color1 = Application.Current.Resources["StatusConnected"] as Brush;
                        SL.Color2 = Application.Current.Resources["BVGrey"] as Brush;
                        SL.Color3 = Application.Current.Resources["BVGrey"] as Brush;
                        break;
                    case 2:
                        SL.Color1 = Application.Current.Resources["StatusConnected"] as Brush;
                        SL.Color2 = Application.Current.Resources["StatusConnected"] as Brush;
                        SL.Color3 = Application.Current.Resources["BVGrey"] as Brush;
                        break;
                    default:
                        SL.Color1 = Application.Current.Resources["StatusConnected"] as Brush;
                        SL.Color2 = Application.Current.Resources["StatusConnected"] as Brush;
                        SL.Color3 = Application.Current.Resources["StatusConnected"] as Brush;
                        break;
                }
            }



        }

        /// <summary>
        /// Any earlier timer is stopped and disposed first, so two timers never tick on the same
        /// control. animStep is reset so every animation starts at frame 0. With no argument the
        /// animation runs as connecting.
        /// </summary>
        private void startAnimation(bool connecting = true)
        {
            this.animconnecting = connecting;
            if (animTimer != null)
            {
                animTimer.Stop();
                animTimer.Dispose();
            }
            animStep = 0;
            // AutoReset true makes Elapsed repeat every 350 ms until stopped; setting Enabled
            // starts it.
            animTimer = new System.Timers.Timer(350);
            animTimer.Elapsed += TimerTick;
            animTimer.AutoReset = true;
            animTimer.Enabled = true;
        }

        /// <summary>
        /// Runs on a thread-pool thread. The frames go 0 one light, 1 two, 2 three, 3 none, then
        /// wrap through modulo 4, so a full sweep takes four ticks, 1.4 seconds. Each frame is
        /// applied with a synchronous Dispatcher.Invoke at Background priority. Nothing is painted
        /// when Application.Current is null, nor when the animation has stopped before the frame
        /// runs, so a settled state keeps its colours.
        /// </summary>
        private void TimerTick(Object source, System.Timers.ElapsedEventArgs e)
        {
            // Invoke can end in TaskCanceledException when the dispatcher drops the queued call.
            // That frame is then skipped, and the exception is not raised on the timer thread.
            try
            {
                if (Application.Current != null)
                {
                    if (animconnecting)
                    {
                        switch (animStep)
                        {
                            case 0:
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    if (!animTimer.Enabled) return;
                                    this.Color1 = Application.Current.Resources["StatusConnected"] as Brush;
                                    this.Color2 = Application.Current.Resources["BVGrey"] as Brush;
                                    this.Color3 = Application.Current.Resources["BVGrey"] as Brush;
                                }, System.Windows.Threading.DispatcherPriority.Background);
                                break;
                            case 1:
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    if (!animTimer.Enabled) return;
                                    this.Color1 = Application.Current.Resources["StatusConnected"] as Brush;
                                    this.Color2 = Application.Current.Resources["StatusConnected"] as Brush;
                                    this.Color3 = Application.Current.Resources["BVGrey"] as Brush;
                                }, System.Windows.Threading.DispatcherPriority.Background);
                                break;
                            case 2:
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    if (!animTimer.Enabled) return;
                                    this.Color1 = Application.Current.Resources["StatusConnected"] as Brush;
                                    this.Color2 = Application.Current.Resources["StatusConnected"] as Brush;
                                    this.Color3 = Application.Current.Resources["StatusConnected"] as Brush;
                                }, System.Windows.Threading.DispatcherPriority.Background);
                                break;
                            case 3:
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    if (!animTimer.Enabled) return;
                                    this.Color1 = Application.Current.Resources["BVGrey"] as Brush;
                                    this.Color2 = Application.Current.Resources["BVGrey"] as Brush;
                                    this.Color3 = Application.Current.Resources["BVGrey"] as Brush;
                                }, System.Windows.Threading.DispatcherPriority.Background);
                                break;
                        }
                        // For example, after frame 3, (3 + 1) % 4 gives 0, which restarts the
                        // sweep.
                        animStep = (animStep + 1) % 4;
                    }
                    else
                    {
                        // Disconnecting uses the same four frames, with BVYellow in place of
                        // StatusConnected.
                        switch (animStep)
                        {
                            case 0:
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    if (!animTimer.Enabled) return;
                                    this.Color1 = Application.Current.Resources["BVYellow"] as Brush;
                                    this.Color2 = Application.Current.Resources["BVGrey"] as Brush;
                                    this.Color3 = Application.Current.Resources["BVGrey"] as Brush;
                                }, System.Windows.Threading.DispatcherPriority.Background);
                                break;
                            case 1:
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    if (!animTimer.Enabled) return;
                                    this.Color1 = Application.Current.Resources["BVYellow"] as Brush;
                                    this.Color2 = Application.Current.Resources["BVYellow"] as Brush;
                                    this.Color3 = Application.Current.Resources["BVGrey"] as Brush;
                                }, System.Windows.Threading.DispatcherPriority.Background);
                                break;
                            case 2:
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    if (!animTimer.Enabled) return;
                                    this.Color1 = Application.Current.Resources["BVYellow"] as Brush;
                                    this.Color2 = Application.Current.Resources["BVYellow"] as Brush;
                                    this.Color3 = Application.Current.Resources["BVYellow"] as Brush;
                                }, System.Windows.Threading.DispatcherPriority.Background);
                                break;
                            case 3:
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    if (!animTimer.Enabled) return;
                                    this.Color1 = Application.Current.Resources["BVGrey"] as Brush;
                                    this.Color2 = Application.Current.Resources["BVGrey"] as Brush;
                                    this.Color3 = Application.Current.Resources["BVGrey"] as Brush;
                                }, System.Windows.Threading.DispatcherPriority.Background);
                                break;
                        }
                        animStep = (animStep + 1) % 4;
                    }

                }
            }
            catch (System.Threading.Tasks.TaskCanceledException)
            {

            }
        }

        /// <summary>
        /// Leaves animTimer pointing at the disposed timer until startAnimation replaces it. Every
        /// settled state calls this, and before the first animation it does nothing.
        /// </summary>
        private void stopAnimation()
        {
            if (animTimer != null)
            {
                animTimer.Stop();
                animTimer.Dispose();
            }
        }
        #endregion
        /// <summary>
        /// Setting this runs OnDependencyChanged, which sets the brushes and starts or stops the
        /// animation.
        /// </summary>
        public ConnectionStates ConnectionStatus
        {
            get
            {
                return (ConnectionStates)this.GetValue(connectionStatus);
            }
            set
            {
                this.SetValue(connectionStatus, value);
            }
        }

        public byte Level
        {
            get
            {
                return (byte)this.GetValue(level);
            }
            set
            {
                this.SetValue(level, value);
            }
        }

        /// <summary>
        /// Set by the state and level logic and by timer frames. The values come from the
        /// application resources and are null when a key is missing or is not a Brush.
        /// </summary>
        public Brush Color1
        {
            get
            {
                return (Brush)this.GetValue(color1);
            }
            set
            {
                this.SetValue(color1, value);
            }
        }

        public Brush Color2
        {
            get
            {
                return (Brush)this.GetValue(color2);
            }
            set
            {
                this.SetValue(color2, value);
            }
        }

        public Brush Color3
        {
            get
            {
                return (Brush)this.GetValue(color3);
            }
            set
            {
                this.SetValue(color3, value);
            }
        }

        public StatusLeds()
        {
            this.InitializeComponent();
        }
    }
}
