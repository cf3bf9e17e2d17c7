/*
 * RAS model codes, internal by default because no modifier is given. Apart from Generic at 0, each
 * value is the digits of its model name followed by 000, or by 009 for V9 models. Declaration
 * order is not numeric order.
 */
namespace ZENBEZA.ConfigurationControl.Reports
{
    enum RasDeviceSpecificType
    {
        Generic = 0,
        ATS1110 = 1110000,
        ATS1111 = 1111000,
        ATS1115 = 1115000,
        ATS1116 = 1116000,
        ATS1160 = 1160000,    
        ATS1180 = 1180000,
        ATS1181 = 1181000,
        ATS1182 = 1182000,
        ATS1183 = 1183000,
        ATS1184 = 1184000,
        ATS1190 = 1190000,
        ATS1192 = 1192000,
        ATS1170 = 1170000,
        ATS1125 = 1125000,
        ATS1130 = 1130000,
        ATS1156 = 1156000,
        ATS1135 = 1135000,
        ATS1136 = 1136000,
        ATS1151 = 1151000,
        ATS1161 = 1161000,
        ATS1110V9 = 1110009,
        ATS1111V9 = 1111009,
        ATS1115V9 = 1115009,
        ATS1116V9 = 1116009,
        ATS1140 = 1140000,
        ATS1197 = 1197000,
    }
}
