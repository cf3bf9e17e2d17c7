/*
 * Holds a command-set header, batch options and its own copy of the batch items, and hands the
 * items out only as a read-only view.
 */
using System.Collections.Generic;

#nullable enable
internal sealed class ItemBatch
{
    private readonly CommandSetBuilder header;
    private readonly BatchOptions options;
    private readonly List<BatchItem> items = new();

    internal ItemBatch(CommandSetBuilder builder, IList<BatchItem> batchItems, BatchOptions batchOptions)
    {
        this.header = builder;
        this.items.AddRange((IEnumerable<BatchItem>) batchItems);
        this.options = batchOptions;
    }

    internal ItemBatch(IList<string> lines, IList<BatchItem> batchItems, BatchOptions batchOptions)
    {
        // The header is built from the given lines and from the same item list that the batch then
        // copies.
        this.header = new CommandSetBuilder(lines, batchItems);
        this.items.AddRange((IEnumerable<BatchItem>) batchItems);
        this.options = batchOptions;
    }

    internal CommandSetBuilder GetHeader() => this.header;

    internal IList<BatchItem> GetItems() => this.items.AsReadOnly();

    internal BatchOptions GetOptions() => this.options;
}
