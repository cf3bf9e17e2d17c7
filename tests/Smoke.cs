using Xunit;
public class Smoke { [Fact] public void Runs() { Assert.True(typeof(UdPluginApi.Framework.IUdContext).IsInterface); } }
