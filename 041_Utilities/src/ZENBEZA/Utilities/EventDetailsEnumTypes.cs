/*
 * Gives named access to type definitions held by a TypeMaker. Each property looks up its fixed key
 * on every read and caches nothing. With no TypeMaker, every property returns null instead of
 * throwing.
 */
using ZalvaRel.Configuration;

namespace ZENBEZA.Utilities
{
    public class EventDetailsEnumTypes
    {
        private readonly TypeMaker typeMaker;

        public EventDetailsEnumTypes(TypeMaker typeMaker)
        {
            this.typeMaker = typeMaker;
        }

        public System.Type FuseType { get { return GetTypeFromEventDetails("EXTERNAL_SENSOR_TYPE"); } }

        public System.Type TamperType { get { return GetTypeFromEventDetails("TAMPER_TYPE"); } }

        public System.Type SirenType { get { return GetTypeFromEventDetails("SirenType"); } }

        public System.Type PictureSourceType { get { return GetTypeFromEventDetails("LNSADAC_DVM_PictureSourceType_te"); } }

        public System.Type CameraMode { get { return GetTypeFromEventDetails("LNSADAC_DVM_CameraMode_te"); } }

        public System.Type FilterEventSources { get { return GetTypeFromEventDetails("FilterEventSources"); } }

        public System.Type EventType { get { return GetTypeFromEventDetails("EVENTTYPE"); } }

        public System.Type DlrLogPwrSource { get { return GetTypeFromEventDetails("DLR_POWERSOURCE"); } }

        public System.Type DlrLogChgSource { get { return GetTypeFromEventDetails("DLR_CHANGESOURCE"); } }

        /// <summary>
        /// Anything beyond the null check, including an unknown key, is whatever GetDefType does.
        /// </summary>
        private System.Type GetTypeFromEventDetails(string x)
        {
            if (ReferenceEquals(typeMaker, null))
            {
                return null;
            }

            return typeMaker.GetDefType(x);
        }
    }
}
