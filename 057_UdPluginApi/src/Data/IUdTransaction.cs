/*
 * Describes a disposable unit of work that ends in Commit or Rollback.
 */
using UdPluginApi.Framework;
using System;
namespace UdPluginApi.Data
{
    public interface IUdTransaction : IDisposable
    {
        void Commit();
        void Rollback();
    }
}
