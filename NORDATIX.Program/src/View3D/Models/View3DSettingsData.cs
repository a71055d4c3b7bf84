/*
 * Value snapshot of the persisted 3D view settings: three distances and an RGB background.
 * Equality compares all six fields by value, which the settings view model uses to tell whether a
 * save changed anything.
 */
namespace NORDATIX.Program.View3D.Models
{
    public struct View3DSettingsData
    {
        public double MinDistance { get; set; }
        public double LineDistance { get; set; }
        public double MaxDistance { get; set; }
        public byte BackgroundColor_R { get; set; }
        public byte BackgroundColor_G { get; set; }
        public byte BackgroundColor_B { get; set; }

        /// <summary>
        /// Distances are compared with exact double equality, so values that differ only by
        /// rounding count as different.
        /// </summary>
        public static bool operator ==(View3DSettingsData data1, View3DSettingsData data2)
        {
            return
                data1.MinDistance == data2.MinDistance &&
                data1.LineDistance == data2.LineDistance &&
                data1.MaxDistance == data2.MaxDistance &&
                data1.BackgroundColor_R == data2.BackgroundColor_R &&
                data1.BackgroundColor_G == data2.BackgroundColor_G &&
                data1.BackgroundColor_B == data2.BackgroundColor_B;
        }
        public static bool operator !=(View3DSettingsData data1, View3DSettingsData data2)
        {
            return !(data1 == data2);
        }
        /// <summary>
        /// A null or any other type compares unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is View3DSettingsData)
            {
                var objData = (View3DSettingsData)obj;
                return this == objData;
            }
            return false;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

}
