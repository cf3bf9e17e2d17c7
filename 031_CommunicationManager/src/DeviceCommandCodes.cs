/// <summary>
/// Holds a fixed table of ChannelKey values, each built from a pair of integers, plus a settable
/// frozen flag. Every key is a readonly instance field, initialised in declaration order when an
/// instance is created, so each instance carries its own set and no key can be reassigned
/// afterwards. The flag starts false and is read and written only through the two IsFrozen
/// overloads; nothing else in the class consults it.
/// </summary>
internal sealed class DeviceCommandCodes
{
    public readonly ChannelKey Code001 = new ChannelKey(-1534070042, 10);
    
    public readonly ChannelKey Code002 = new ChannelKey(-633188798, 10);
    
    public readonly ChannelKey Code003 = new ChannelKey(426585660, 10);
    
    
    public readonly ChannelKey Code004 = new ChannelKey(-1712540189, 10);
    
    public readonly ChannelKey Code005 = new ChannelKey(179852520, 10);
    
    public readonly ChannelKey Code006 = new ChannelKey(-1631887236, 10);
    
    public readonly ChannelKey Code007 = new ChannelKey(1901694766, 10);
    
    public readonly ChannelKey Code008 = new ChannelKey(1571172512, 10);
    
    public readonly ChannelKey Code009 = new ChannelKey(-571114388, 10);
    
    public readonly ChannelKey Code010 = new ChannelKey(545774207, 10);
    
    /// <summary>
    /// One of the entries whose second argument is 0 rather than the 10 that most fields use.
    /// </summary>
    public readonly ChannelKey Code011 = new ChannelKey(1883494044, 0);
    
    public readonly ChannelKey Code012 = new ChannelKey(-1498120142, 10);
    
    public readonly ChannelKey Code013 = new ChannelKey(-562895104, 10);
    
    public readonly ChannelKey Code014 = new ChannelKey(-1770523709, 10);
    
    public readonly ChannelKey Code015 = new ChannelKey(-1733763706, 10);
    
    public readonly ChannelKey Code016 = new ChannelKey(367736046, 10);
    
    public readonly ChannelKey Code017 = new ChannelKey(-1433075953, 10);
    
    public readonly ChannelKey Code018 = new ChannelKey(824097364, 0);
    
    /// <summary>
    /// Second argument 12, one of several entries that differ from the common 10.
    /// </summary>
    public readonly ChannelKey Code019 = new ChannelKey(-278527125, 12);
    
    public readonly ChannelKey Code020 = new ChannelKey(461481413, 10);
    
    public readonly ChannelKey Code021 = new ChannelKey(1719228253, 0);
    
    public readonly ChannelKey Code022 = new ChannelKey(2006498964, 10);
    
    public readonly ChannelKey Code023 = new ChannelKey(1044521776, 10);
    
    public readonly ChannelKey Code024 = new ChannelKey(-26378861, 10);
    
    public readonly ChannelKey Code025 = new ChannelKey(118996716, 10);
    
    public readonly ChannelKey Code026 = new ChannelKey(-660033523, 10);
    
    public readonly ChannelKey Code027 = new ChannelKey(-499394239, 10);
    
    public readonly ChannelKey Code028 = new ChannelKey(-1516277393, 10);
    
    public readonly ChannelKey Code029 = new ChannelKey(-274586000, 0);
    
    public readonly ChannelKey Code030 = new ChannelKey(-1165713930, 10);
    
    public readonly ChannelKey Code031 = new ChannelKey(-791369951, 10);
    
    public readonly ChannelKey Code032 = new ChannelKey(-680938014, 10);
    
    public readonly ChannelKey Code033 = new ChannelKey(-1996234716, 12);
    
    public readonly ChannelKey Code034 = new ChannelKey(-1640060481, 10);
    
    public readonly ChannelKey Code035 = new ChannelKey(40519698, 10);
    
    public readonly ChannelKey Code036 = new ChannelKey(-844177109, 0);
    
    public readonly ChannelKey Code037 = new ChannelKey(-120189422, 10);
    
    public readonly ChannelKey Code038 = new ChannelKey(387868771, 10);
    
    public readonly ChannelKey Code039 = new ChannelKey(-1660288210, 0);
    
    public readonly ChannelKey Code040 = new ChannelKey(548076407, 10);
    
    public readonly ChannelKey Code041 = new ChannelKey(933588257, 10);
    
    public readonly ChannelKey Code042 = new ChannelKey(1125720515, 10);
    
    public readonly ChannelKey Code043 = new ChannelKey(-1053492194, 10);
    
    /// <summary>
    /// Second argument 9; Code058, Code067, Code086, Code125 and Code180 share it.
    /// </summary>
    public readonly ChannelKey Code044 = new ChannelKey(-1047192805, 9);
    
    /// <summary>
    /// Second argument 5, shared with Code065, Code093, Code108, Code137 and Code210.
    /// </summary>
    public readonly ChannelKey Code045 = new ChannelKey(-678974427, 5);
    
    public readonly ChannelKey Code046 = new ChannelKey(1639494921, 0);
    
    public readonly ChannelKey Code047 = new ChannelKey(1613032816, 0);
    
    public readonly ChannelKey Code048 = new ChannelKey(1138318791, 10);
    
    public readonly ChannelKey Code049 = new ChannelKey(1394272004, 12);
    
    public readonly ChannelKey Code050 = new ChannelKey(687146949, 10);
    
    public readonly ChannelKey Code051 = new ChannelKey(-1903182247, 10);
    
    public readonly ChannelKey Code052 = new ChannelKey(-549541750, 10);
    
    public readonly ChannelKey Code053 = new ChannelKey(877459207, 10);
    
    public readonly ChannelKey Code054 = new ChannelKey(1200596400, 10);
    
    
    public readonly ChannelKey Code055 = new ChannelKey(-41747126, 10);
    
    /// <summary>
    /// The only entry whose second argument is 8.
    /// </summary>
    public readonly ChannelKey Code056 = new ChannelKey(755413443, 8);
    
    public readonly ChannelKey Code057 = new ChannelKey(445558753, 10);
    
    public readonly ChannelKey Code058 = new ChannelKey(-1071743086, 9);
    
    public readonly ChannelKey Code059 = new ChannelKey(-1301076902, 10);
    
    public readonly ChannelKey Code060 = new ChannelKey(1716766692, 12);
    
    public readonly ChannelKey Code061 = new ChannelKey(-1607967351, 0);
    
    public readonly ChannelKey Code062 = new ChannelKey(1379702351, 10);
    
    public readonly ChannelKey Code063 = new ChannelKey(-1368331988, 10);
    
    public readonly ChannelKey Code064 = new ChannelKey(-330847707, 10);
    
    public readonly ChannelKey Code065 = new ChannelKey(-1470361029, 5);
    
    public readonly ChannelKey Code066 = new ChannelKey(532553972, 10);
    
    public readonly ChannelKey Code067 = new ChannelKey(-1632178614, 9);
    
    public readonly ChannelKey Code068 = new ChannelKey(-331730054, 0);
    
    public readonly ChannelKey Code069 = new ChannelKey(922071511, 10);
    
    public readonly ChannelKey Code070 = new ChannelKey(-1531997375, 10);
    
    public readonly ChannelKey Code071 = new ChannelKey(-745696424, 10);
    
    public readonly ChannelKey Code072 = new ChannelKey(292849677, 0);
    
    public readonly ChannelKey Code073 = new ChannelKey(-362064971, 10);
    
    public readonly ChannelKey Code074 = new ChannelKey(-1144076171, 10);
    
    public readonly ChannelKey Code075 = new ChannelKey(28042659, 10);
    
    public readonly ChannelKey Code076 = new ChannelKey(342601426, 10);
    
    public readonly ChannelKey Code077 = new ChannelKey(1284627270, 10);
    
    /// <summary>
    /// The only entry whose second argument is 3.
    /// </summary>
    public readonly ChannelKey Code078 = new ChannelKey(1377638039, 3);
    
    /// <summary>
    /// Second argument 11, shared only with Code135.
    /// </summary>
    public readonly ChannelKey Code079 = new ChannelKey(-625013803, 11);
    
    public readonly ChannelKey Code080 = new ChannelKey(-1866391088, 10);
    
    
    public readonly ChannelKey Code081 = new ChannelKey(-1717108617, 10);
    
    public readonly ChannelKey Code082 = new ChannelKey(2133737448, 10);
    
    public readonly ChannelKey Code083 = new ChannelKey(1424402942, 12);
    
    public readonly ChannelKey Code084 = new ChannelKey(797612471, 10);
    
    public readonly ChannelKey Code085 = new ChannelKey(1755101397, 10);
    
    public readonly ChannelKey Code086 = new ChannelKey(-343571699, 9);
    
    public readonly ChannelKey Code087 = new ChannelKey(-1350762716, 10);
    
    public readonly ChannelKey Code088 = new ChannelKey(-481960993, 10);
    
    public readonly ChannelKey Code089 = new ChannelKey(-1544075677, 12);
    
    public readonly ChannelKey Code090 = new ChannelKey(-2121823642, 10);
    
    public readonly ChannelKey Code091 = new ChannelKey(-235606348, 12);
    
    public readonly ChannelKey Code092 = new ChannelKey(-1220675119, 10);
    
    public readonly ChannelKey Code093 = new ChannelKey(-606327724, 5);
    
    public readonly ChannelKey Code094 = new ChannelKey(-1808084550, 10);
    
    public readonly ChannelKey Code095 = new ChannelKey(1284232329, 12);
    
    public readonly ChannelKey Code096 = new ChannelKey(-1423143953, 0);
    
    public readonly ChannelKey Code097 = new ChannelKey(-519809826, 10);
    
    public readonly ChannelKey Code098 = new ChannelKey(498455944, 10);
    
    public readonly ChannelKey Code099 = new ChannelKey(-1354247246, 10);
    
    public readonly ChannelKey Code100 = new ChannelKey(-681098441, 10);
    
    /// <summary>
    /// Second argument 7, shared only with Code196.
    /// </summary>
    public readonly ChannelKey Code101 = new ChannelKey(-696185017, 7);
    
    public readonly ChannelKey Code102 = new ChannelKey(-1317968440, 10);
    
    public readonly ChannelKey Code103 = new ChannelKey(1587360672, 12);
    
    public readonly ChannelKey Code104 = new ChannelKey(1387321999, 0);
    
    public readonly ChannelKey Code105 = new ChannelKey(1812125662, 10);
    
    public readonly ChannelKey Code106 = new ChannelKey(-784269822, 12);
    
    public readonly ChannelKey Code107 = new ChannelKey(808545074, 10);
    
    public readonly ChannelKey Code108 = new ChannelKey(-829037602, 5);
    
    /// <summary>
    /// Starts false and changes only through IsFrozen(bool); no ChannelKey field depends on it,
    /// because all of them are readonly and fixed at construction.
    /// </summary>
    private bool isFrozen;
    
    public readonly ChannelKey Code109 = new ChannelKey(1660354924, 10);
    
    public readonly ChannelKey Code110 = new ChannelKey(-261362676, 10);
    
    public readonly ChannelKey Code111 = new ChannelKey(-1722688867, 10);
    
    public readonly ChannelKey Code112 = new ChannelKey(-596136486, 10);
    
    
    public readonly ChannelKey Code113 = new ChannelKey(-1902517206, 10);
    
    public readonly ChannelKey Code114 = new ChannelKey(79862834, 10);
    
    public readonly ChannelKey Code115 = new ChannelKey(1526658476, 0);
    
    public readonly ChannelKey Code116 = new ChannelKey(-835425895, 10);
    
    public readonly ChannelKey Code117 = new ChannelKey(2066945760, 10);
    
    public readonly ChannelKey Code118 = new ChannelKey(503277165, 10);
    
    public readonly ChannelKey Code119 = new ChannelKey(1353655477, 10);
    
    public readonly ChannelKey Code120 = new ChannelKey(1874222975, 10);
    
    public readonly ChannelKey Code121 = new ChannelKey(1408258036, 10);
    
    public readonly ChannelKey Code122 = new ChannelKey(-1769430960, 10);
    
    public readonly ChannelKey Code123 = new ChannelKey(1541731658, 10);
    
    public readonly ChannelKey Code124 = new ChannelKey(216070606, 10);
    
    public readonly ChannelKey Code125 = new ChannelKey(1934001428, 9);
    
    public readonly ChannelKey Code126 = new ChannelKey(1521429700, 10);
    
    public readonly ChannelKey Code127 = new ChannelKey(422608628, 10);
    
    public readonly ChannelKey Code128 = new ChannelKey(1095972123, 10);
    
    public readonly ChannelKey Code129 = new ChannelKey(2121717455, 10);
    
    public readonly ChannelKey Code130 = new ChannelKey(1675571093, 10);
    
    public readonly ChannelKey Code131 = new ChannelKey(400089513, 10);
    
    
    public readonly ChannelKey Code132 = new ChannelKey(-1863232646, 12);
    
    public readonly ChannelKey Code133 = new ChannelKey(1266087538, 10);
    
    public readonly ChannelKey Code134 = new ChannelKey(-425113975, 10);
    
    public readonly ChannelKey Code135 = new ChannelKey(944902414, 11);
    
    public readonly ChannelKey Code136 = new ChannelKey(-420664441, 10);
    
    public readonly ChannelKey Code137 = new ChannelKey(-548429992, 5);
    
    public readonly ChannelKey Code138 = new ChannelKey(773557040, 10);
    
    public readonly ChannelKey Code139 = new ChannelKey(-1377895213, 10);
    
    public readonly ChannelKey Code140 = new ChannelKey(-1207922590, 0);
    
    public readonly ChannelKey Code141 = new ChannelKey(-266101806, 10);
    
    public readonly ChannelKey Code142 = new ChannelKey(1547022625, 0);
    
    public readonly ChannelKey Code143 = new ChannelKey(-974278094, 10);
    
    public readonly ChannelKey Code144 = new ChannelKey(354152622, 0);
    
    public readonly ChannelKey Code145 = new ChannelKey(-1170148286, 10);
    
    public readonly ChannelKey Code146 = new ChannelKey(1573060610, 10);
    
    public readonly ChannelKey Code147 = new ChannelKey(-419290440, 10);
    
    public readonly ChannelKey Code148 = new ChannelKey(-1917070723, 10);
    
    public readonly ChannelKey Code149 = new ChannelKey(2004507208, 10);
    
    public readonly ChannelKey Code150 = new ChannelKey(1965580993, 0);
    
    public readonly ChannelKey Code151 = new ChannelKey(175232171, 12);
    
    public readonly ChannelKey Code152 = new ChannelKey(1886621429, 10);
    
    public readonly ChannelKey Code153 = new ChannelKey(68389351, 10);
    
    public readonly ChannelKey Code154 = new ChannelKey(-683689345, 10);
    
    public readonly ChannelKey Code155 = new ChannelKey(731561450, 0);
    
    public readonly ChannelKey Code156 = new ChannelKey(1042379260, 10);
    
    public readonly ChannelKey Code157 = new ChannelKey(-1955319494, 10);
    
    
    public readonly ChannelKey Code158 = new ChannelKey(-653666632, 10);
    
    public readonly ChannelKey Code159 = new ChannelKey(-1076612789, 10);
    
    public readonly ChannelKey Code160 = new ChannelKey(2041729520, 10);
    
    public readonly ChannelKey Code161 = new ChannelKey(759076728, 10);
    
    public readonly ChannelKey Code162 = new ChannelKey(2090835233, 10);
    
    public readonly ChannelKey Code163 = new ChannelKey(-752661697, 10);
    
    public readonly ChannelKey Code164 = new ChannelKey(1788163239, 0);
    
    public readonly ChannelKey Code165 = new ChannelKey(-1300256523, 10);
    
    public readonly ChannelKey Code166 = new ChannelKey(-164674847, 10);
    
    public readonly ChannelKey Code167 = new ChannelKey(-786326541, 10);
    
    public readonly ChannelKey Code168 = new ChannelKey(-1649821306, 0);
    
    public readonly ChannelKey Code169 = new ChannelKey(-308545367, 0);
    
    public readonly ChannelKey Code170 = new ChannelKey(527332477, 10);
    
    public readonly ChannelKey Code171 = new ChannelKey(-634017200, 10);
    
    public readonly ChannelKey Code172 = new ChannelKey(1017102559, 10);
    
    public readonly ChannelKey Code173 = new ChannelKey(-31637952, 10);
    
    public readonly ChannelKey Code174 = new ChannelKey(-1192813939, 10);
    
    public readonly ChannelKey Code175 = new ChannelKey(502657780, 12);
    
    public readonly ChannelKey Code176 = new ChannelKey(-1902716414, 0);
    
    public readonly ChannelKey Code177 = new ChannelKey(-1809015222, 0);
    
    public readonly ChannelKey Code178 = new ChannelKey(-878932417, 10);
    
    public readonly ChannelKey Code179 = new ChannelKey(-905470111, 10);
    
    public readonly ChannelKey Code180 = new ChannelKey(1588024185, 9);
    
    public readonly ChannelKey Code181 = new ChannelKey(-1737944020, 0);
    
    public readonly ChannelKey Code182 = new ChannelKey(-870053712, 10);
    
    public readonly ChannelKey Code183 = new ChannelKey(638541715, 10);
    
    
    public readonly ChannelKey Code184 = new ChannelKey(-1837937153, 10);
    
    public readonly ChannelKey Code185 = new ChannelKey(1501576924, 10);
    
    public readonly ChannelKey Code186 = new ChannelKey(1724391030, 10);
    
    public readonly ChannelKey Code187 = new ChannelKey(-964148608, 0);
    
    public readonly ChannelKey Code188 = new ChannelKey(181057893, 0);
    
    public readonly ChannelKey Code189 = new ChannelKey(746182796, 10);
    
    /// <summary>
    /// The only entry whose second argument is 1.
    /// </summary>
    public readonly ChannelKey Code190 = new ChannelKey(-1435022749, 1);
    
    public readonly ChannelKey Code191 = new ChannelKey(118713439, 0);
    
    public readonly ChannelKey Code192 = new ChannelKey(-1151535950, 10);
    
    public readonly ChannelKey Code193 = new ChannelKey(-2063270731, 0);
    
    public readonly ChannelKey Code194 = new ChannelKey(-180578872, 10);
    
    public readonly ChannelKey Code195 = new ChannelKey(1742363047, 10);
    
    public readonly ChannelKey Code196 = new ChannelKey(-447034646, 7);
    
    public readonly ChannelKey Code197 = new ChannelKey(1539513780, 10);
    
    public readonly ChannelKey Code198 = new ChannelKey(-573771434, 10);
    
    public readonly ChannelKey Code199 = new ChannelKey(409181028, 10);
    
    public readonly ChannelKey Code200 = new ChannelKey(1463700128, 10);
    
    public readonly ChannelKey Code201 = new ChannelKey(390231448, 10);
    
    public readonly ChannelKey Code202 = new ChannelKey(-535255639, 10);
    
    public readonly ChannelKey Code203 = new ChannelKey(-1109806254, 10);
    
    public readonly ChannelKey Code204 = new ChannelKey(-1430942885, 10);
    
    public readonly ChannelKey Code205 = new ChannelKey(-954748703, 10);
    
    public readonly ChannelKey Code206 = new ChannelKey(2027568814, 10);
    
    public readonly ChannelKey Code207 = new ChannelKey(-1552406624, 10);
    
    public readonly ChannelKey Code208 = new ChannelKey(1143673646, 12);
    
    public readonly ChannelKey Code209 = new ChannelKey(-2040368082, 0);
    
    public readonly ChannelKey Code210 = new ChannelKey(1631114081, 5);
    
    /// <summary>
    /// The only entry whose second argument is 6.
    /// </summary>
    public readonly ChannelKey Code211 = new ChannelKey(-168944751, 6);
    
    public readonly ChannelKey Code212 = new ChannelKey(1375073688, 10);
    
    public readonly ChannelKey Code213 = new ChannelKey(1850301410, 0);
    
    public readonly ChannelKey Code214 = new ChannelKey(1531259768, 0);
    
    public readonly ChannelKey Code215 = new ChannelKey(1568849471, 10);
    
    /// <summary>
    /// Getter half of an overload pair that shares the name IsFrozen with the setter below.
    /// </summary>
    public bool IsFrozen()
    {
        return isFrozen;
    }
    
    /// <summary>
    /// Setter half; it overwrites the flag unconditionally, so a frozen instance can be unfrozen
    /// again.
    /// </summary>
    public void IsFrozen(bool value)
    {
        isFrozen = value;
    }
}
