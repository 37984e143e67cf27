using System.Linq;
using Android.Bluetooth;
using Android.Widget;
using Xunit;

namespace Zero.Android.RadioUi.Tests
{
    // Drives MainActivity as the example does: a paired HC-06, create and resume, then taps.
    public class MainActivityTests
    {
        /// <summary>
        /// DefaultAdapter is one static instance shared by every test, so its switch and paired
        /// devices carry over between tests unless the constructor resets them.
        /// </summary>
        private readonly BluetoothAdapter adapter = BluetoothAdapter.DefaultAdapter;
        private readonly BluetoothDevice hc06 = new BluetoothDevice("HC-06");
        private readonly MainActivity activity = new MainActivity();

        public MainActivityTests()
        {
            adapter.IsEnabled = true;
            // Clearing drops the previous test's HC-06 and any extra device it paired, such as the
            // Headset.
            adapter.BondedDevices.Clear();
            adapter.BondedDevices.Add(hc06);
            activity.PerformCreate(null);
            activity.PerformResume();
        }

        /// <summary>
        /// Returns the button so callers can read its text after the click. An id missing from the
        /// layout gives null here, and the click then throws.
        /// </summary>
        private Button Tap(int id)
        {
            var button = activity.FindViewById<Button>(id);
            button.PerformClick();
            return button;
        }

        [Fact]
        public void ScreenOpensAndKeyBeforeConnectSendsNothing()
        {
            Assert.Equal("Connect", activity.FindViewById<Button>(Resource.Id.btnConnect).Text);
            Assert.Equal("Radio Power", activity.FindViewById<Button>(Resource.Id.btnRadioPower).Text);
            Assert.NotNull(activity.FindViewById<TextView>(Resource.Id.txtStatus));
            Tap(Resource.Id.btnOne);
            Assert.Empty(hc06.Received);
        }

        [Fact]
        public void ConnectTurnsBluetoothOnAndPicksHc06AndKeysAfterDisconnectSendNothing()
        {
            var headset = new BluetoothDevice("Headset");
            adapter.BondedDevices.Add(headset);
            // With Bluetooth off, the Connect tap is expected to switch it on, as the next
            // assertion checks.
            adapter.IsEnabled = false;
            Assert.Equal("Disconnect", Tap(Resource.Id.btnConnect).Text);
            Assert.True(adapter.IsEnabled);
            Tap(Resource.Id.btnFive);
            // A key sends its code and then 19, so key five gives 5, 19.
            Assert.Equal(new byte[] { 5, 19 }, hc06.Received);
            Assert.Empty(headset.Received);
            // The second Connect tap disconnects, so btnSix adds nothing and Received stays 5, 19.
            Assert.Equal("Connect", Tap(Resource.Id.btnConnect).Text);
            Tap(Resource.Id.btnSix);
            Assert.Equal(new byte[] { 5, 19 }, hc06.Received);
            Assert.Equal("Disconnect", Tap(Resource.Id.btnConnect).Text);
            Tap(Resource.Id.btnSeven);
            Assert.Equal(new byte[] { 5, 19, 7, 19 }, hc06.Received);
        }

        [Fact]
        public void ConnectWithNoHc06OrHc06OutOfRangeShowsConnectAndKeysSendNothing()
        {
            adapter.BondedDevices.Clear();
            Assert.Equal("Connect", Tap(Resource.Id.btnConnect).Text);
            adapter.BondedDevices.Add(hc06);
            // An out-of-range device makes the socket's Connect throw IOException, so the label is
            // expected to stay Connect.
            hc06.InRange = false;
            Assert.Equal("Connect", Tap(Resource.Id.btnConnect).Text);
            Tap(Resource.Id.btnOne);
            Assert.Empty(hc06.Received);
            hc06.InRange = true;
            Assert.Equal("Disconnect", Tap(Resource.Id.btnConnect).Text);
            Tap(Resource.Id.btnTwo);
            Assert.Equal(new byte[] { 2, 19 }, hc06.Received);
        }

        [Fact]
        public void PauseAndResumeKeepKeysReachingHc06()
        {
            Tap(Resource.Id.btnConnect);
            Tap(Resource.Id.btnOne);
            activity.PerformPause();
            activity.PerformResume();
            Tap(Resource.Id.btnTwo);
            Assert.Equal(new byte[] { 1, 19, 2, 19 }, hc06.Received);
            Assert.Equal("Disconnect", activity.FindViewById<Button>(Resource.Id.btnConnect).Text);
        }

        [Fact]
        public void ResumeWithBluetoothOffShowsConnectAndKeysSendNothing()
        {
            Tap(Resource.Id.btnConnect);
            activity.PerformPause();
            // Switching the adapter off while paused tests that resume then shows Connect and that
            // keys send nothing.
            adapter.IsEnabled = false;
            activity.PerformResume();
            Assert.Equal("Connect", activity.FindViewById<Button>(Resource.Id.btnConnect).Text);
            Tap(Resource.Id.btnThree);
            Assert.Empty(hc06.Received);
        }

        [Fact]
        public void EveryKeySendsItsCodeAnd19()
        {
            // The codes of HandleClick's switch, in the order of the keys' ids, btnOne to btnPlayPauseOk.
            byte[] codes = { 1, 2, 3, 4, 5, 6, 7, 8, 9, 16, 17, 19, 18, 20, 21, 23, 22, 24, 25, 33, 32, 34, 37, 38, 40, 41, 48, 49, 50, 51, 39, 52 };
            Tap(Resource.Id.btnConnect);
            for (var i = 0; i < codes.Length; i++)
            {
                // Relies on the key ids being consecutive from btnOne, so i = 9 taps the tenth key
                // and expects code 16.
                Tap(Resource.Id.btnOne + i);
            }
            // Each of the 32 codes is followed by 19, which gives 64 bytes in all.
            Assert.Equal(codes.SelectMany(code => new byte[] { code, 19 }), hc06.Received);
        }
    }
}
