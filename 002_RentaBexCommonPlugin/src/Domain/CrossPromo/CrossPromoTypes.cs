/*
 * Declares three empty enums: ProductCategory, TileType and VideoType.
 */
namespace RentaBex.Common.Plugin.Domain.CrossPromo
{
    public enum ProductCategory { }

    public enum TileType { }

    public enum VideoType { }
}
