internal sealed partial class ResourceScope : IBlockTransform, System.IDisposable {
    readonly EndpointPair endpointPair;
    readonly bool specifyFilter;
    readonly bool useCache;
    readonly int hashPutSize;
    readonly int hashDataSize;
    ScopeHolder frame;
    bool hashDataWritten;
    readonly object packageLocker = new object();

    /// <summary>
    /// Reads the primary endpoint's block size once and derives both hash sizes from it and the
    /// filter flag, so they stay fixed for this instance.
    /// </summary>
    public ResourceScope(bool specifyFilter, EndpointPair endpointPair, bool useCache = false) {
        this.specifyFilter = specifyFilter;
        this.endpointPair = endpointPair;
        this.useCache = useCache;
        int broker = endpointPair.GetPrimary().GetBlockSize();
        this.hashPutSize = GetHashSize(broker, specifyFilter);
        this.hashDataSize = GetHashDataSize(broker, specifyFilter);
    }

    public void Dispose() {
        // The frame is cleared only when its inner transform is disposable, so a repeated call
        // does not dispose that transform twice.
        if (this.frame?.inner is System.IDisposable dispo) {
            dispo.Dispose();
            this.frame = null;
        }
    }

    /// <summary>
    /// Pairs the wrapped inner transform with an active flag.
    /// </summary>
    sealed class ScopeHolder {
        public bool isActive;
        public IBlockTransform inner;
    }
}
