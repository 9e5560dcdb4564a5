/*
 * Event data holding one flag, PromptForDevice, which a handler can read or set; it defaults to
 * false.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace BRIRIVO
{
    public class StorageDevicePromptEventArgs : EventArgs
    {
        private bool _PromptForDevice;
        public bool PromptForDevice
        {
            get { return _PromptForDevice; }
            set { _PromptForDevice = value; }
        }

    }
}
