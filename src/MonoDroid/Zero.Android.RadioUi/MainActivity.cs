/*
 * Turns a screen of labelled buttons into a Bluetooth remote: each press is mapped from its label
 * to a command byte and written over an RFCOMM socket to a paired device. OnCreate wires the
 * Connect button to BtnConnectClick and every other button to HandleClick. BtnConnectClick finds
 * the paired device by name, opens the socket and switches its own label between Connect and
 * Disconnect. The socket field is the shared connection state: HandleClick does nothing while it
 * is null, OnPause closes it, and OnResume reconnects when it is still set.
 */
using System;
using Android.App;
using Android.OS;
using Android.Widget;
using Android.Views;
using Android.Bluetooth;
using Java.Util;

namespace Zero.Android.RadioUi
{
    /// <summary>
    /// MainLauncher = true makes this the activity started from the launcher.
    /// </summary>
    [Activity(Label = "Zero.Android.RadioUi", MainLauncher = true)]
    public class MainActivity : Activity
    {
        /// <summary>
        /// Fetched from BluetoothAdapter.DefaultAdapter on the first Connect press and kept
        /// afterwards.
        /// </summary>
        private BluetoothAdapter adapter;
        /// <summary>
        /// Cached after the first name match, so later connects skip the bonded-device scan.
        /// </summary>
        private BluetoothDevice device;
        /// <summary>
        /// Null means no usable connection, and both HandleClick and OnResume check for that. After
        /// OnPause it still holds the closed socket, and that non-null value is what makes OnResume
        /// reconnect.
        /// </summary>
        private BluetoothSocket socket;
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // The layout must be set before SetupEventHandlers, because FindViewById searches the
            // current content view; without it the lookups return null and the Click subscriptions
            // throw.
            SetContentView(Resource.Layout.Main);
            SetupEventHandlers();
        }
        private void SetupEventHandlers()
        {
            // Connect has its own handler. All other buttons share HandleClick, which tells them
            // apart by their label text, not by id.
            var connectButton = FindViewById<Button>(Resource.Id.btnConnect);
            connectButton.Click += BtnConnectClick;
            #region Numbers
            // Each button wired here needs a case in HandleClick's switch that matches its Text
            // exactly, or its presses send nothing.
            var button = FindViewById<Button>(Resource.Id.btnOne);
            button.Click += HandleClick;
            button = FindViewById<Button>(Resource.Id.btnTwo);
            button.Click += HandleClick;
            button = FindViewById<Button>(Resource.Id.btnThree);
            button.Click += HandleClick;
            button = FindViewById<Button>(Resource.Id.btnFour);
            button.Click += HandleClick;
            button = FindViewById<Button>(Resource.Id.btnFive);
            button.Click += HandleClick;
            button = FindViewById<Button>(Resource.Id.btnSix);
            button.Click += HandleClick;
            button = FindViewById<Button>(Resource.Id.btnSeven);
            button.Click += HandleClick;
            button = FindViewById<Button>(Resource.Id.btnEight);
            button.Click += HandleClick;
            button = FindViewById<Button>(Resource.Id.btnNine);
            button.Click += HandleClick;
            button = FindViewById<Button>(Resource.Id.btnZero);
            button.Click += HandleClick;
            #endregion
            #region Text and Direct
            button = FindViewById<Button>(Resource.Id.btnDirect);
            button.Click += HandleClick;
            button = FindViewById<Button>(Resource.Id.btnText);
            button.Click += HandleClick;
            #endregion
            #region Arrows and Menu
            button = FindViewById<Button>(Resource.Id.btnLeft);
            button.Click += HandleClick;
            button = FindViewById<Button>(Resource.Id.btnUp);
            button.Click += HandleClick;
            button = FindViewById<Button>(Resource.Id.btnMenu);
            button.Click += HandleClick;
            button = FindViewById<Button>(Resource.Id.btnClock);
            button.Click += HandleClick;
            button = FindViewById<Button>(Resource.Id.btnScan);
            button.Click += HandleClick;
            button = FindViewById<Button>(Resource.Id.btnCatFold);
            button.Click += HandleClick;
            button = FindViewById<Button>(Resource.Id.btnRight);
            button.Click += HandleClick;
            button = FindViewById<Button>(Resource.Id.btnDown);
            button.Click += HandleClick;
            #endregion
            #region Misc buttons
            button = FindViewById<Button>(Resource.Id.btnSound);
            button.Click += HandleClick;
            button = FindViewById<Button>(Resource.Id.btnPhone);
            button.Click += HandleClick;
            #endregion
            #region Playback
            button = FindViewById<Button>(Resource.Id.btnRadioPower);
            button.Click += HandleClick;
            button = FindViewById<Button>(Resource.Id.btnVolUp);
            button.Click += HandleClick;
            button = FindViewById<Button>(Resource.Id.btnAMFM);
            button.Click += HandleClick;
            button = FindViewById<Button>(Resource.Id.btnCD);
            button.Click += HandleClick;
            button = FindViewById<Button>(Resource.Id.btnTuneUp);
            button.Click += HandleClick;
            button = FindViewById<Button>(Resource.Id.btnPlayPauseOk);
            button.Click += HandleClick;
            button = FindViewById<Button>(Resource.Id.btnVolDown);
            button.Click += HandleClick;
            button = FindViewById<Button>(Resource.Id.btnSirius);
            button.Click += HandleClick;
            button = FindViewById<Button>(Resource.Id.btnAux);
            button.Click += HandleClick;
            button = FindViewById<Button>(Resource.Id.btnTuneDown);
            button.Click += HandleClick;
            #endregion
        }
        protected override void OnPause()
        {
            // Guards the case where the activity pauses before any connection attempt. The field
            // is not cleared afterwards, and OnResume relies on that.
            if (socket != null)
            {
                socket.Close();
            }
            base.OnPause();
        }
        protected override void OnResume()
        {
            try
            {
                // Only a socket left over from before the pause triggers a reconnect. A new socket
                // is built from the cached device instead of reusing the closed one.
                if (socket != null)
                {
                    var uuid = UUID.FromString("00001101-0000-1000-8000-00805F9B34FB");
                    socket = device.CreateRfcommSocketToServiceRecord(uuid);
                    socket.Connect();
                }
            }
            catch (Exception)
            {
                // Any failure, including a failed Connect, drops the connection state and resets
                // the label, so the next press takes the connect path.
                socket = null;
                var btnConnect = FindViewById<Button>(Resource.Id.btnConnect);
                btnConnect.Text = "Connect";
            }
            base.OnResume();
        }
        private void BtnConnectClick(object sender, EventArgs args)
        {
            var button = (Button)sender;
            // The label doubles as connection state. It reads Disconnect only after the Connect
            // call below succeeds.
            if (button.Text == "Disconnect")
            {
                socket.Close();
                socket = null;
                button.Text = "Connect";
            }
            else
            {
                if (adapter == null)
                    adapter = BluetoothAdapter.DefaultAdapter;
                // Enable is requested only when Bluetooth is currently off.
                if (!adapter.IsEnabled)
                    adapter.Enable();
                if (device == null)
                {
                    // BondedDevices lists only paired devices, so the target must already be
                    // paired before it can be found here.
                    var devices = adapter.BondedDevices;

                    foreach (var dev in devices)
                    {
                        // There is no break, so if several bonded devices share the name, the last
                        // one enumerated is kept.
                        if (dev.Name == "HC-06") device = dev;
                    }
                }
                // When no device matches, the method returns without feedback and the label stays
                // Connect.
                if (device == null)
                    return;
                if (socket == null)
                {
                    var uuid = UUID.FromString("00001101-0000-1000-8000-00805F9B34FB");
                    socket = device.CreateRfcommSocketToServiceRecord(uuid);
                }
                // Connect blocks until the link is up or throws. On failure, socket goes back to
                // null, which keeps HandleClick inactive and leaves the label at Connect.
                try
                {
                    var uuid = UUID.FromString("00001101-0000-1000-8000-00805F9B34FB");
                    socket = device.CreateRfcommSocketToServiceRecord(uuid);
                    socket.Connect();
                    button.Text = "Disconnect";
                }
                catch (Exception)
                {
                    socket = null;
                }
                
            }
        }
        private void HandleClick(object sender, EventArgs args)
        {
            // Presses made before a connection, or after a failed one, are dropped.
            if (socket == null)
            {
                return;
            }
            var button = (Button)sender;            
            // Matching uses the exact label text, including spaces and symbols, and there is no
            // default case. A label with no matching case sends nothing. For example, the button
            // labelled 0 sends command 16, not 0.
            switch (button.Text)
            {
                #region Numbers
                case "1": SendCommand(1); break;
                case "2": SendCommand(2); break;
                case "3": SendCommand(3); break;
                case "4": SendCommand(4); break;
                case "5": SendCommand(5); break;
                case "6": SendCommand(6); break;
                case "7": SendCommand(7); break;
                case "8": SendCommand(8); break;
                case "9": SendCommand(9); break;
                case "0": SendCommand(16); break;
                #endregion
                #region Text and Direct
                case "Direct": SendCommand(17); break;
                case "Text": SendCommand(18); break;
                #endregion
                #region Arrows and Menu
                case "Left": SendCommand(21); break;
                case "Up": SendCommand(22); break;
                case "Menu": SendCommand(25); break;                
                case "Clock #": SendCommand(32); break;
                case "Scan": SendCommand(19); break;
                case "Cat/Fold": SendCommand(20); break;
                case "Right": SendCommand(23); break;
                case "Down": SendCommand(24); break;                
                case "Sound": SendCommand(33); break;
                case "Phone": SendCommand(34); break;
                #endregion
                #region Playback
                case "Radio Power": SendCommand(39); break;
                case "Vol +": SendCommand(37); break;
                case "AM/FM": SendCommand(40); break;
                case "CD": SendCommand(48); break;
                case "Tune +": SendCommand(50); break;
                case "Play Pause Ok": SendCommand(52); break;
                case "Vol -": SendCommand(38); break;
                case "Sirius": SendCommand(41); break;
                case "Aux": SendCommand(49); break;
                case "Tune - ": SendCommand(51); break;
                #endregion                
            }
        }
        private void SendCommand(byte command)
        {
            // Each command is two bytes: the command value followed by a fixed 19. For example,
            // Vol + sends {37, 19}. The int literals in HandleClick fit in a byte, so they convert
            // implicitly.
            var buffer = new byte[] { command, 19 };
            // Neither this method nor HandleClick catches anything, so a write error propagates
            // out of the click handler.
            socket.OutputStream.Write(buffer, 0, buffer.Length);

        }
    }
}
