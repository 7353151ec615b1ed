/*
 * String constants that name web.config appSettings keys, so readers look settings up by one
 * shared name.
 */
namespace Telririx.SmoothNooz
{
    public sealed class Parameters 
    {
        public class WebConfig
        {
            public const string MaxPublicationsListedInClient = "MaxPublicationsListedInClient";
            public const string DeepZoomSourceVirtualFolder = "DeepZoomSourceVirtualFolder";
        }
    }
}
