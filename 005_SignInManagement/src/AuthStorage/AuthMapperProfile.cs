/*
 * Registers AutoMapper maps between the stored session, user, refresh token and token family
 * entities and their sign-in counterparts; sessions use hand-written converters, and the rest map
 * by matching member names.
 */
using System.Security.Claims;
using AutoMapper;
using Common.SignInManagement.Dto;
using LanroLia.Utils.Serialization;
using SignInManagement.Session;

namespace SignInManagement.AuthStorage;

/// <summary>
/// Maps the stored entities to the sign-in objects and back; a session's claims are stored with it as JSON.
/// </summary>
public class AuthMapperProfile : Profile
{
    public AuthMapperProfile()
    {
        // Claims are stored as a JSON array of type and value pairs, so only Type and Value
        // survive; null claims stay null.
        CreateMap<UserSession, Entities.Session>().ConvertUsing((src, _, context) => new Entities.Session
        {
            Id = src.SessionUid,
            UserId = src.User.Id,
            User = context.Mapper.Map<Entities.User>(src.User),
            AuthenticationMethod = src.AuthenticationMethod,
            Claims = src.Claims?.Select(p => new KeyValuePair<string, string>(p.Type, p.Value)).ToArray().ToJsonNew()
        });
        // Rebuilds each Claim from its stored pair with the two-argument constructor, so other
        // claim properties, such as the issuer, are not restored.
        CreateMap<Entities.Session, UserSession>().ConvertUsing((src, _, context) => new UserSession(
            src.Id,
            context.Mapper.Map<UserContext>(src.User),
            src.AuthenticationMethod,
            src.Claims?.FromJsonNew<KeyValuePair<string, string>[]>()?.Select(p => new Claim(p.Key, p.Value)).ToArray()
        ));

        CreateMap<Entities.User, UserContext>();
        // Sessions are ignored, so mapping a user never overwrites its session collection.
        CreateMap<UserContext, Entities.User>().ForMember(p => p.Sessions, o => o.Ignore());

        CreateMap<Entities.RefreshToken, RefreshTokenManagement.RefreshToken>();
        // The token entity stores only its family's Uid.
        CreateMap<RefreshTokenManagement.RefreshToken, Entities.RefreshToken>()
            .ForMember(p => p.TokenFamilyUid, o => o.MapFrom(p => p.TokenFamily.Uid));

        CreateMap<Entities.TokenFamily, RefreshTokenManagement.TokenFamily>();
        CreateMap<RefreshTokenManagement.TokenFamily, Entities.TokenFamily>()
            .ForMember(p => p.RefreshTokens, o => o.Ignore());
    }
}
