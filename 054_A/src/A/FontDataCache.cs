/*
 * Caches one FontData per font name, so each name is parsed and converted once. A later font with
 * the same name receives the first one's data.
 */
namespace A
{
    using ImageGear.Formats.PDF;
    using System;
    using System.Collections.Generic;

    internal class FontDataCache : Dictionary<string, FontData>
    {
        public FontData GetFont(ImGearPDEFont font)
        {
            string key = font.GetAttributes().Name.String;
            if (!base.ContainsKey(key))
            {
                base.Add(key, new FontData(font));
            }
            return base[key];
        }
    }
}
