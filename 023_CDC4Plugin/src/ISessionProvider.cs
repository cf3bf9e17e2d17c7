/*
 * Supplies the current ISession to code that needs the session.
 */
using ZalvaRel;


internal interface ISessionProvider
{


    ISession GetSession();


}
