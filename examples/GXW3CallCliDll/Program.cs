// Example: the GXW3Call singletons (COM is set up by the Module1 stand-in, see stubs/Module1).
using System;
using GXW3CallCliDll;

class Program
{
    static void Main()
    {
        GXW3CallProject project = GXW3CallProject.GetInstance();
        GXW3CallSession session = GXW3CallSession.GetInstance();
        GXW3CallView view = GXW3CallView.GetInstance();
        // A second GetInstance call is compared with the first one, so each line shows whether
        // both calls returned the same object.
        Console.WriteLine("project is shared: {0}", ReferenceEquals(project, GXW3CallProject.GetInstance()));
        Console.WriteLine("session is shared: {0}", ReferenceEquals(session, GXW3CallSession.GetInstance()));
        Console.WriteLine("view is shared:    {0}", ReferenceEquals(view, GXW3CallView.GetInstance()));

        // Only session and project are released, so view is not checked again.
        session.GXW3CallSessionRelease();
        project.GXW3CallProjectRelease();
        Console.WriteLine("after release, a new project: {0}", !ReferenceEquals(project, GXW3CallProject.GetInstance()));
        Console.WriteLine("after release, a new session: {0}", !ReferenceEquals(session, GXW3CallSession.GetInstance()));
    }
}
