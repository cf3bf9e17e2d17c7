// Joined from EvteTix's command and control (011 PirCam/PirCamViewSelectionEventArgs.cs; the same in 035 and 044).
using BraleNix.Utilities.common;
using System;

namespace BraleNix.CommandControl.PirCam
{
    /// <summary>
    /// Carries the group, camera and picture of a user selection; set once in the constructor and
    /// read-only afterwards.
    /// </summary>
    public class PirCamViewSelectionEventArgs : EventArgs
    {
        private int pebId;
        private int cameraId;
        private PictureData selectedPicture;

        /// <summary>
        /// selectedPicture may be null; ShowCachedPicture ignores such selections, but the video
        /// request dereferences it.
        /// </summary>
        public PirCamViewSelectionEventArgs(int pebId, int cameraId, PictureData selectedPicture)
        {
            this.SetPebId(pebId);
            this.SetCameraId(cameraId);
            this.SetPicture(selectedPicture);
        }

        public int PebId => this.pebId;
        private void SetPebId(int value) { this.pebId = value; }

        public int CameraId => this.cameraId;
        private void SetCameraId(int value) { this.cameraId = value; }

        public PictureData Picture => this.selectedPicture;
        private void SetPicture(PictureData value) { this.selectedPicture = value; }        
    }
}
