using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;

namespace BRIRIVO
{
    /// <summary>
    /// Asks PlayerToPrompt to choose a storage device through the Guide and keeps the one chosen.
    /// The selector is shown from Update, once the Guide is free; DeviceSelected is raised when a
    /// device comes back. A device that is disconnected is dropped, so Device is null again.
    /// </summary>
    public class StorageDeviceManager : GameComponent
    {
        private StorageDevice _device;
        private PlayerIndex _playerToPrompt;
        private bool _isPromptPending;

        public StorageDevice Device
        {
            get { return _device; }
        }

        public PlayerIndex PlayerToPrompt
        {
            get { return _playerToPrompt; }
            set { _playerToPrompt = value; }
        }

        public event EventHandler DeviceSelected;

        public StorageDeviceManager(Game game)
            : base(game)
        {
        }

        /// <summary>
        /// Shows the storage device selector on the next Update in which the Guide is closed.
        /// </summary>
        public void PromptForDevice()
        {
            _isPromptPending = true;
        }

        public override void Update(GameTime gameTime)
        {
            if (_device != null && !_device.IsConnected)
                _device = null;

            if (_isPromptPending && !Guide.IsVisible)
            {
                _isPromptPending = false;
                Guide.BeginShowStorageDeviceSelector(PlayerToPrompt, DeviceSelectorClosed, null);
            }

            base.Update(gameTime);
        }

        void DeviceSelectorClosed(IAsyncResult result)
        {
            StorageDevice device = Guide.EndShowStorageDeviceSelector(result);
            if (device != null)
            {
                _device = device;
                if (DeviceSelected != null)
                    DeviceSelected(this, EventArgs.Empty);
            }
        }
    }
}
