/*
 * Holds fixed response message strings and device type labels shared as constants across this
 * client.
 */
namespace MiveRel.Service.Client.SWX
{
    internal class MiverelConstants
    {
        public const string SuccessResponseMessage = "success";
        public const string OperationFailedResponseMessage = "failed";
        public const string MiverelDeviceTypeImageFile = "Image file";
        public const string MiverelDeviceTypeHAImage = "HA Image";
    }
}
