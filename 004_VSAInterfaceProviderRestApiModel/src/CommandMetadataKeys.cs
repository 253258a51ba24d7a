/*
 * Exposes the inherited command metadata key set under this namespace without adding anything.
 */
using LanroLia.Common.DTO;

namespace VSA.InterfaceProvider.Rest.Api.Models;

public class CommandMetadataKeys : DtoCommandMetadataKeys
{
}
