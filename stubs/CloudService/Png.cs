// Stand-in for the derivative service's thumbnail renderer: every thumbnail is one blank (white,
// 1 x 1 pixel) PNG.
using System;

namespace CloudService
{
    internal static class Png
    {
        public static readonly byte[] Blank = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAAAAAA6fptVAAAACklEQVR4nGP4DwABAQEAsTj2FAAAAABJRU5ErkJggg==");
    }
}
