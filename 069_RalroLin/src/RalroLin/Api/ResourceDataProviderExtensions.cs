/*
 * Turns a command's image resource into an Image, whether the provider returns it as an Image, a
 * Stream or a byte array; null stays null and any other type throws NotImplementedException.
 */
using System;
using System.Drawing;
using System.IO;
using UdPluginApi.Data;
using UdPluginApi.Plugin;

namespace RalroLin.Api
{
    public static class ResourceDataProviderExtensions
    {
        public static Image LoadCommandImage( this IUdResourceDataProvider provider, IUdCommandInfo commandInfo )
        {
            object value = ( provider.Get( UdResourceDataType.Image, commandInfo.Identifier ) );

            if ( value == null )
                return null;
            // A Stream result is disposed here, and decoded bitmaps are copied because GDI+ needs
            // the source stream open for a bitmap's lifetime, while the copy outlives it.
            if ( value is Image image )
                return image;
            else if ( value is Stream imageStream )
                using ( imageStream )
                using ( Bitmap loadedImage = new Bitmap( imageStream ) )
                    return new Bitmap( loadedImage );
            else if ( value is Byte[] imageByteArray )
                using ( MemoryStream imageMemoryStream = new MemoryStream( imageByteArray ) )
                using ( Bitmap loadedImage = new Bitmap( imageMemoryStream ) )
                    return new Bitmap( loadedImage );
            else
                throw new NotImplementedException();
        }
    }
}
