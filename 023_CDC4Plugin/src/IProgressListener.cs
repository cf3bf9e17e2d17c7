/*
 * Declares one callback for telling a listener that progress has changed.
 */
using UdPluginApi.Plugin;


internal interface IProgressListener
{


    void NotifyChanged();

}
