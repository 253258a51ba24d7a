// UserSession.cs imports LanroLia.DTO, whose types (DtoBase) live in 008_LanroLia; this declaration
// only lets the part build until they are there, and can go then.
namespace LanroLia.DTO
{
}
