using System.Collections.Generic;

namespace RentaBex.Common.Plugin.Domain.CrossPromo
{
    /// <summary>
    /// Products starts empty, never null, after construction.
    /// </summary>
    public class GroupProduct
    {
        public List<Product> Products;

        public GroupProduct() {
            Products = new List<Product>();
        }
    }

    public class ImageDesc
    {
        public string ImageURL;
        
        public ImageDesc(string imageURL) {
            ImageURL = imageURL;
        }
    }

    /// <summary>
    /// Represents a product that can be advertised.
    /// The product shape is made flexible with difference fields : banner, tiles, icon, images.
    /// </summary>
    public class Product
    {
        public int Id;

        /// <summary>
        /// In-mobile.
        /// </summary>
        public string Name;

        /// <summary>
        /// In-mobile.
        /// </summary>
        public string Description;

        /// <summary>
        /// In-mobile.
        /// </summary>
        public ProductCategory ProductCategory;

        public string IconUrl;

        public ImageDesc Banner;

        public List<Tile> Tiles;

        public VideoDesc Video;

        /// <summary>
        /// In-mobile, that is, optionnal images;
        /// </summary>
        public List<ImageDesc> Images;

        /// <summary>
        /// In-mobile.
        /// </summary>
        public double Price;

        /// <summary>
        /// In-mobile.
        /// </summary>
        public int Devise;

        /// <summary>
        /// Tiles and Images start empty, never null; Banner, Video and IconUrl stay null unless
        /// assigned.
        /// </summary>
        public Product() {
            Tiles = new List<Tile>();
            Images = new List<ImageDesc>();
        }
    }

    /// <summary>
    /// Data holder for various format image for cross promo-products.
    /// </summary>
    public class Tile
    {
        public TileType TileType;

        public string ImageUrl;

        public string LinkUrl;

        public int Width;

        public int Height;
    }

    public class VideoDesc
    {
        public VideoType VideoType;

        public string Url;
    }
}
