/*
 * Carries a PEB id, camera id and picture from the view to the dialog's request handlers; the
 * values are set once in the constructor through private setters and are read-only afterwards.
 */
using ZENBEZA.Utilities.common;
using System;

namespace ZENBEZA.CommandControl.PirCam
{
    public class PirCamViewSelectionEventArgs : EventArgs
    {
        private int pebIdVal;
        private int cameraIdVal;
        /// <summary>
        /// May be null; the selection handler checks for that, while the picture request reads its
        /// id, size and date directly.
        /// </summary>
        private PictureData thePicture;

        public PirCamViewSelectionEventArgs(int pebId, int cameraId, PictureData selectedPicture)
        {
            SetPebId(pebId);
            SetCameraId(cameraId);
            SetPicture(selectedPicture);
        }

        public int PebId
        {
            get { return (pebIdVal); }
        }

        private void SetPebId(int pebId)
        {
            pebIdVal = pebId;
        }

        public int CameraId
        {
            get { return (cameraIdVal); }
        }

        private void SetCameraId(int cameraId)
        {
            cameraIdVal = cameraId;
        }

        public PictureData Picture
        {
            get
            {
                return (thePicture);
            }
        }

        private void SetPicture(PictureData selectedPicture)
        {
            thePicture = selectedPicture;
        }
    }
}
