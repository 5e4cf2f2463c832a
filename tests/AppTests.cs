/*
 * Checks two App members. Fnv1aHasher.ComputeHash must give the listed values, including zero for
 * null. ImageResources must hold 25 static non-public Bitmap properties, and each must yield a
 * Bitmap when read.
 */
using System.Drawing;
using System.Linq;
using System.Reflection;
using App.Hashing;
using App.Resources;
using Xunit;

namespace Tests
{
    public class AppTests
    {
        [Theory]
        [InlineData("a", 0xE40C292Cu)]
        [InlineData("", 2166136261u)]
        [InlineData(null, 0u)]
        public void ComputeHashGivesFnv1a(string value, uint expected)
        {
            Assert.Equal(expected, Fnv1aHasher.ComputeHash(value));
        }

        [Fact]
        public void EveryImageResourceIsABitmap()
        {
            // Only non-public static properties are counted, so a public one would not be seen
            // here.
            var images = typeof(ImageResources).GetProperties(BindingFlags.Static | BindingFlags.NonPublic)
                .Where(p => p.PropertyType == typeof(Bitmap)).ToList();
            Assert.Equal(25, images.Count);
            Assert.All(images, p => Assert.IsType<Bitmap>(p.GetValue(null)));
        }
    }
}
