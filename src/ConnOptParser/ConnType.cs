/*
 * Four connection kinds with implicit values: COM 0, ETH 1, TCP 2, UDP 3.
 */
namespace ConnOptParser
{
    public enum ConnType
    {
        COM,
        ETH,
        TCP,
        UDP,
    }
}
