/*
 * Marker attribute with no members, allowed on classes and structs.
 */
using System;

namespace VSA.InterfaceProvider.Rest.Api.Models;

[AttributeUsage(AttributeTargets.Struct | AttributeTargets.Class)]
public class ElementKeyAttribute : Attribute
{
}
