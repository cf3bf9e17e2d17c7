/*
 * Holds a flag byte, a counter and a ByteGenerator as private fields.
 */
using System.ServiceModel;

internal sealed class ConnectionState {
    private byte flags;
    private int counter;
    private ByteGenerator generator;
}
