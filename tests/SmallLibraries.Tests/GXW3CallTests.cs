using GXW3CallCliDll;
using Xunit;

public class GXW3CallTests
{
    [Fact]
    public void InstancesAreSharedUntilReleased()
    {
        // GetInstance returns one shared object until it is released, then a new one.
        GXW3CallProject project = GXW3CallProject.GetInstance();
        Assert.Same(project, GXW3CallProject.GetInstance());
        project.GXW3CallProjectRelease();
        Assert.NotSame(project, GXW3CallProject.GetInstance());

        GXW3CallSession session = GXW3CallSession.GetInstance();
        Assert.Same(session, GXW3CallSession.GetInstance());
        session.GXW3CallSessionRelease();
        Assert.NotSame(session, GXW3CallSession.GetInstance());

        // Only sharing is checked for View because it is never released here.
        Assert.Same(GXW3CallView.GetInstance(), GXW3CallView.GetInstance());
    }
}
