/*
 * Holds an optional block-transform resource plus input and output block sizes, computed once from
 * the primary endpoint's block size and the encode direction.
 */
using System;
using RalroLin.Api;
using UdPluginApi.Plugin;

internal sealed partial class DisposableHolder : IBlockTransform , IDisposable {
	private readonly EndpointPair endpoints;
	private readonly bool encode;
	private readonly bool ownsTransform;
	private readonly int inputBlockSize;
	private readonly int outputBlockSize;
	private ResourceHolder holder;
	private bool disposed;
	private readonly object sync = new object();

	public DisposableHolder( bool encode , EndpointPair endpoints , bool ownsTransform = false ) {
		this.encode = encode;
		this.endpoints = endpoints;
		this.ownsTransform = ownsTransform;
		this.ownsTransform = true;
		// Both sizes derive only from the primary endpoint.
		int blockSize = endpoints.GetPrimary().GetBlockSize();
		this.inputBlockSize = DisposableHolder.GetInputBlockSize( blockSize , encode );
		this.outputBlockSize = DisposableHolder.GetOutputBlockSize( blockSize , encode );
	}

	public void Dispose() {
		IDisposable disposable;
		// If no holder is set or its resource is not IDisposable, nothing happens and the holder
		// is kept; after a dispose the holder is cleared, so a second call does nothing.
		if( ( disposable = this.holder?.Resource as IDisposable ) != null ) {
			disposable.Dispose();
			this.holder = null;
		}
	}

	private sealed class ResourceHolder {
		public bool IsOwned;
		public IBlockTransform Resource;
		public ResourceHolder() {
		}
	}
}
