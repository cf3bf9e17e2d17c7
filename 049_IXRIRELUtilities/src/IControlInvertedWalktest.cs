/*
 * An inverted walk test. OnData passes a zone number, an expired flag, a time and a name.
 */
namespace IXRIREL.Utilities
{
    public interface IControlInvertedWalktest: IControlGeneric
    {
        event OnInvertedWalkTestData OnData;
        bool StartReport();
        bool Reset();
    }


    public delegate void OnInvertedWalkTestData(int zone, bool expired, int time, string name);
}
