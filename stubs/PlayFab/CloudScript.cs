// Stand-in for the title's CloudScript: the functions the client calls, answered from the TitleServer state.
using System;
using System.Collections.Generic;
using LitJson;

namespace PlayFab.Internal
{
    public static class CloudScript
    {
        public static object Execute(string name, object parameter)
        {
            throw TitleServer.Fail(PlayFabErrorCode.CloudScriptNotFound, "No function " + name);
        }
    }
}
