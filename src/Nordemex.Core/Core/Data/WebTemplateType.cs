namespace Nordemex.Core.Data
{
    /// <summary>Determines whether this WebTemplate is for Web viewer, or for Mobiles</summary>
    public enum WebTemplateType { Unset = 0, Web, Mobile }
}
