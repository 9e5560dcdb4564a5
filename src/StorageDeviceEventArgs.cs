/*
 * Event data carrying a StorageDeviceSelectorEventResponse value that a handler can read or set
 * during storage device selection.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace BRIRIVO
{
    public class StorageDeviceEventArgs : EventArgs
    {
        private StorageDeviceSelectorEventResponse _EventResponse;
        public StorageDeviceSelectorEventResponse EventResponse
        {
            get { return _EventResponse; }
            set { _EventResponse = value; }
        }

    }
}
