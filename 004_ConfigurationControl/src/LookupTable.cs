#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.XPath;

using BraleNix.Config;

#endregion

#region Class LookupTable
/// <summary>
/// Table of entries loaded from an embedded XML resource.
/// </summary>
internal sealed partial class LookupTable
{
    #region Fields

	private readonly LookupEntry[] mEntries;
	private LookupQuery mQuery;
    #endregion

    #region Constructors

    internal LookupTable(LookupQuery pDesign)
	{
        // The whole resource is read and parsed once for each table, and the entries are held as
        // an array so later lookups do not touch the XML again.
        mEntries = ReadEntries(LoadDocument(), pDesign).ToArray();
        SetQuery(pDesign);
    }
    #endregion

    #region Methods
    #region Accessor Methods
	
	/// <summary>
	/// Returns the query to which this instance of this class applies.
	/// </summary>
	/// <returns>
	/// A <see cref="LookupQuery"/> to which this instance of this class applies.
	/// </returns>
	internal LookupQuery GetQuery()
	{
		return this.mQuery;
	}
	
    #endregion

	#region Private Helpers

	private void SetQuery(LookupQuery pDesign)
	{
		this.mQuery = pDesign;
	}
	
	#endregion

	private static XPathDocument LoadDocument()
    {
        // The stream is disposed once the document is built; XPathDocument reads the whole content
        // while being constructed, so the document stays usable afterwards.
        using (var lXML = new LoaderStream(StringTable.bdb(-1942082306)))
        {
            return new XPathDocument(lXML);
        }
    }
	#region Services

    /// <summary>
    /// Gets the single entry that matches the specified criteria.
    /// </summary>
    /// <param name="pName">First criterion.</param>
    /// <param name="pKind">Second criterion.</param>
    /// <param name="pSection">Third criterion.</param>
    /// <param name="pScope">Fourth criterion.</param>
    /// <returns>The matching entry.</returns>
    internal LookupEntry FindEntry(String pName, String pKind, String pSection, String pScope)
    {
	    var lQuery = new LookupCriteria();
	    lQuery.LookupName = pName;
	    lQuery.LookupKind = pKind;
	    lQuery.LookupSection = pSection;
	    lQuery.LookupScope = pScope;
	    // Single throws when no entry matches or when more than one does, so the four criteria
	    // must pick out exactly one entry.
	    return mEntries.Single(lQuery.bhd);
    }

    /// <summary>
    /// Returns the entries that are configured.
    /// </summary>
    /// <returns>
    /// A collection of <see cref="LookupEntry"/> instances.
    /// </returns>
    internal IEnumerable<LookupEntry> GetEntries()
    {
        return this.mEntries;
    }

    #endregion

    #endregion

    #region Class LookupCriteria
    private sealed partial class LookupCriteria
    {
        public string LookupName;
        public string LookupKind;
        public string LookupSection;
        public string LookupScope;

        public LookupCriteria()
        {
        }
    }
    #endregion

    #region Class LookupEntry
    internal sealed class LookupEntry
    {

        #region Fields

        private readonly int mPosition;
        private readonly String mLayoutFirst;
        private readonly String mLayoutSecond;
        private readonly String mLayoutThird;
        private readonly String mLayoutFourth;
        private readonly String mEntryThird;
        private readonly String mEntryFourth;
        private readonly String mEntryFifth;
        private readonly String mEntrySixth;
        private readonly String mEntrySeventh;

        #endregion

        #region Constructors

        /// <summary>
        /// Initialises a new instance of this class with the specified 
        /// parameters.
        /// </summary>
        /// <param name="pMap">The order in the document of this instance.</param>
        /// <param name="pLayout">Context from which this instance was created.</param>
        /// <param name="pLED">Element from which this instance was created.</param>
        internal LookupEntry(int pMap, XPathNavigator pLayout, XPathNavigator pLED)
        {
            mPosition = pMap;
            // Attributes that are absent come back as empty strings, not null.
            mLayoutFirst = pLayout.GetAttribute(StringTable.bdb(-1942082258), string.Empty);
            mLayoutSecond = pLayout.GetAttribute(StringTable.bdb(-1942082282), string.Empty);
            mLayoutThird = pLayout.GetAttribute(StringTable.bdb(-1942082274), string.Empty);
            mLayoutFourth = pLayout.GetAttribute(StringTable.bdb(-1942082233), string.Empty);

            // The third and fourth attribute names are the same as those read from the layout, so
            // the entry keeps its own value apart from the layout's.
            mEntryThird = pLED.GetAttribute(StringTable.bdb(-1942082274), string.Empty);
            mEntryFourth = pLED.GetAttribute(StringTable.bdb(-1942082233), string.Empty);
            mEntryFifth = pLED.GetAttribute(StringTable.bdb(-1942082298), string.Empty);
            mEntrySixth = pLED.GetAttribute(StringTable.bdb(-1942082290), string.Empty);
            mEntrySeventh = pLED.GetAttribute(StringTable.bdb(-1942082314), string.Empty);
        }
        #endregion

    }
    #endregion

}
#endregion
