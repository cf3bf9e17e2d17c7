extern alias BraleNixParts;
using System;
using System.Collections.Generic;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using global::BraleNix.Utilities;
using global::BraleNix.Utilities.common;
using UdPluginApi.Utilities;
using Xunit;

namespace BraleNix.Tests
{
    // BraleNix's global-namespace types, by the assemblies' alias (other families' of the same names are visible too).
    using DirectoryRequest = BraleNixParts::DirectoryRequest;

    /// <summary>
    /// The PIR camera's picture list (003 DirectoryRequest, which PirCamCommandHandler runs for the view's
    /// GetPictureList). No family holds the panel's camera control (the session refuses IControlCamera), so a camera
    /// stand-in that keeps the handlers added to its events raises them here.
    /// </summary>
    public sealed class CameraDirectoryTests : IUdFailureLog
    {
        public bool LogOn => false;

        public void Write(string message)
        {
        }

        private sealed class Camera : RealProxy
        {
            internal readonly Dictionary<string, Delegate> Handlers = new Dictionary<string, Delegate>();

            internal Camera() : base(typeof(IControlCamera))
            {
            }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                object result = null;
                if (call.MethodName.StartsWith("add_"))
                {
                    Handlers.TryGetValue(call.MethodName.Substring(4), out Delegate current);
                    Handlers[call.MethodName.Substring(4)] = Delegate.Combine(current, (Delegate)call.Args[0]);
                }
                else if (call.MethodName.StartsWith("remove_"))
                {
                    Handlers[call.MethodName.Substring(7)] = Delegate.Remove(Handlers[call.MethodName.Substring(7)], (Delegate)call.Args[0]);
                }
                else if (call.MethodName == "RequestDirectoryBegin")
                {
                    result = 7;
                }
                else if (((System.Reflection.MethodInfo)call.MethodBase).ReturnType == typeof(bool))
                {
                    result = true;
                }
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }
        }

        /// <summary>
        /// Each directory entry of the request's session (the camera's directory events, not its memory status) is
        /// reported as a picture, an entry of another session is not; the session's end completes the request.
        /// </summary>
        [Fact]
        public void DirectoryEntriesOfTheSessionAreReportedAsPictures()
        {
            var camera = new Camera();
            var control = (IControlCamera)camera.GetTransparentProxy();
            var pictures = new List<PictureData>();
            Exception finished = new InvalidOperationException("not finished");
            var request = new DirectoryRequest(this, () => control, 3, step => { });
            request.AddChunkHandler((camId, picture) => pictures.Add(picture));
            request.ServiceComplete((operation, error) => finished = error);

            request.ExecuteCommand();
            ((PebMemoryStatusDelegate)camera.Handlers["OnPebMemoryStatus"])(7, 3, 2, 0, 0);
            ((DirectoryChunkDelegate)camera.Handlers["OnDirectoryChunk"])(7, 41, 2048, new DateTime(2024, 3, 5), 0, 1, 0);
            ((DirectoryChunkDelegate)camera.Handlers["OnDirectoryChunk"])(8, 42, 2048, new DateTime(2024, 3, 5), 0, 1, 0);
            ((SessionCompletedDelegate)camera.Handlers["OnSessionCompleted"])(7, 0);

            Assert.Equal(41, Assert.Single(pictures).Id);
            Assert.Null(finished);
        }

        /// <summary>
        /// Each directory entry counts towards the progress, against the number of entries the camera announced.
        /// </summary>
        [Fact]
        public void DirectoryEntriesReportProgressAgainstTheAnnouncedCount()
        {
            var camera = new Camera();
            var control = (IControlCamera)camera.GetTransparentProxy();
            var progress = new List<int>();
            var request = new DirectoryRequest(this, () => control, 3, progress.Add);

            request.ExecuteCommand();
            ((PebMemoryStatusDelegate)camera.Handlers["OnPebMemoryStatus"])(7, 3, 2, 0, 0);
            ((DirectoryChunkDelegate)camera.Handlers["OnDirectoryChunk"])(7, 41, 2048, new DateTime(2024, 3, 5), 0, 1, 0);
            ((DirectoryChunkDelegate)camera.Handlers["OnDirectoryChunk"])(7, 42, 2048, new DateTime(2024, 3, 5), 0, 1, 0);

            Assert.Equal(new[] { 50, 100 }, progress);
        }
    }
}
