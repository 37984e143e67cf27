// Stand-in for Xamarin's Mono.Android (Android.Bluetooth, Java.Util) and the phone's Bluetooth: the adapter, the paired
// devices that the phone (the example or a test) adds, and RFCOMM sockets that behave as Android's do where the app
// relies on it. A device is a plain stand-in, such as the HC-06, that keeps the bytes it receives.
using System;
using System.Collections.Generic;
using System.IO;
using Java.Util;

namespace Android.Bluetooth
{
    public class BluetoothAdapter
    {
        public static BluetoothAdapter DefaultAdapter { get; } = new BluetoothAdapter();

        // The phone's switch, too.
        public bool IsEnabled { get; set; }

        public ICollection<BluetoothDevice> BondedDevices { get; } = new List<BluetoothDevice>();

        /// <summary>
        /// This stub turns the adapter on at once; on Android, Enable only starts switching it on
        /// and IsEnabled turns true later.
        /// </summary>
        public bool Enable()
        {
            IsEnabled = true;
            return true;
        }
    }

    public class BluetoothDevice
    {
        public BluetoothDevice(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public List<byte> Received { get; } = new List<byte>();

        // Switched off or out of range, the device refuses a link.
        public bool InRange { get; set; } = true;

        public BluetoothSocket CreateRfcommSocketToServiceRecord(UUID uuid) => new BluetoothSocket(this, uuid);
    }

    public class BluetoothSocket
    {
        private static readonly UUID serialPort = UUID.FromString("00001101-0000-1000-8000-00805F9B34FB");
        private readonly BluetoothDevice device;
        private readonly UUID uuid;
        private bool connected;
        private bool closed;

        internal BluetoothSocket(BluetoothDevice device, UUID uuid)
        {
            this.device = device;
            this.uuid = uuid;
            OutputStream = new Link(this);
        }

        public Stream OutputStream { get; }

        public void Connect()
        {
            if (closed)
            {
                throw new IOException("socket closed");
            }
            if (!BluetoothAdapter.DefaultAdapter.IsEnabled || !device.InRange || !uuid.Equals(serialPort))
            {
                throw new IOException("read failed, socket might closed or timeout");
            }
            connected = true;
        }

        public void Close()
        {
            closed = true;
            connected = false;
        }

        private class Link : MemoryStream
        {
            private readonly BluetoothSocket socket;

            public Link(BluetoothSocket socket)
            {
                this.socket = socket;
            }

            public override void Write(byte[] buffer, int offset, int count)
            {
                if (!socket.connected)
                {
                    throw new IOException("socket not connected");
                }
                socket.device.Received.AddRange(new ArraySegment<byte>(buffer, offset, count));
            }
        }
    }
}

namespace Java.Util
{
    public sealed record UUID(Guid Value)
    {
        public static UUID FromString(string name) => new UUID(Guid.Parse(name));
    }
}
