namespace Jam.Enumerations
{
    /// <summary>
    /// How the product is licensed and shipped.
    /// </summary>
    public enum ProductType
    {
        /// <summary>A licensed product with an embedded user ID and a product key.</summary>
        ReadyToDistribute
    }
}
