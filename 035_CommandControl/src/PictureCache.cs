#region Using Directives

using System;
using System.Collections.Generic;
using System.Drawing;

using ZENBEZA.Utilities.common;

#endregion

/// <summary>
/// Manage picture cache
/// </summary>
internal sealed class PictureCache
{
  #region Private Fields

  /// <summary>
  /// Each entry maps a key to the picture date it was stored with, plus the image.
  /// </summary>
  private readonly IDictionary<int, KeyValuePair<DateTime, Image>> imageMap = new Dictionary<int, KeyValuePair<DateTime, Image>>();

  #endregion

  #region Public Operations
  
  /// <summary>
  /// Find and return cached image
  /// </summary>
  /// <param name="bank">Bank number</param>
  /// <param name="picture">Picture data</param>
  /// <returns>Image</returns>
  internal Image GetPicture(int bank, PictureData picture)
  {
    // All access to imageMap goes through a lock on the map itself.
    int key = ComputeKey(bank, picture);
    DateTime currentDate;
    KeyValuePair<DateTime, Image> item;
    lock (this.imageMap)
      return
        (this.imageMap.TryGetValue(key, out item) &&
         (currentDate = item.Key).Equals(picture.Date))
        ? item.Value
        : null;
  }

  /// <summary>
  /// Cache image with specified group/picture identifier pair
  /// </summary>
  /// <param name="bank">Bank number</param>
  /// <param name="image">Image</param>
  /// <param name="picture">Picture data</param>
  internal void StorePicture(int bank, Image image, PictureData picture)
  {
    int key = ComputeKey(bank, picture);
    lock (this.imageMap)
      this.imageMap[key] = new KeyValuePair<DateTime, Image>(picture.Date, image);
  }

  /// <summary>
  /// Clear cache memory storage
  /// </summary>
  internal void ClearPictures()
  {
    lock (this.imageMap)
      this.imageMap.Clear();
  }

  #endregion

  #region Private Operations

  private static int ComputeKey(int bank, PictureData picture)
  {
    // The bank goes in the upper 16 bits and the id is added. For example, bank 2 and id 5 give
    // 131077.
    return (bank << 16) + picture.Id;
  }

  #endregion
}
