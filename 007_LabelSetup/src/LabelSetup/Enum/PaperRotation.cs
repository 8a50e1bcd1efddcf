/*
 * Converts between a single paper rotation angle and the pair of vertical-mount and orientation
 * settings, and gives each angle a display label. GetPaperRotation builds the angle from the pair,
 * and GetVerticalMount with GetPaperOrientation split it back; for each of the four angles,
 * feeding both results back into GetPaperRotation returns the same angle. Out-of-range inputs fall
 * back to 0° or its matching settings.
 */
using LabelSetup.RegistoryInfo;
using System;
using static LabelSetup.RegistoryInfo.PrintSpeed;

namespace LabelSetup.Enum
{
    public static class PaperRotation
    {
        public enum Property
        {
            Degree0,
            Degree90,
            Degree180,
            Degree270,
        }

        public static string GetPropertyString(Property property)
        {
            switch (property)
            {
                case Property.Degree0:
                    return "0°";
                case Property.Degree90:
                    return "90°";
                case Property.Degree180:
                    return "180°";
                case Property.Degree270:
                    return "270°";
                default:
                    return "0°";
            }
        }

        /// <summary>
        /// Vertical mount adds 180° to the orientation's angle: Portrate gives 0° or 180°,
        /// Landscape gives 90° or 270°; an unknown orientation is treated as Portrate.
        /// </summary>
        public static Property GetPaperRotation(VerticalMount.Property verticalMount, PaperOrientation.Property paperOrientation)
        {
            if(verticalMount == VerticalMount.Property.Enable)
            {
                switch (paperOrientation)
                {
                    case PaperOrientation.Property.Portrate:
                        return Property.Degree180;
                    case PaperOrientation.Property.Landscape:
                        return Property.Degree270;
                    default:
                        return Property.Degree180;
                }
            }
            else
            {
                switch (paperOrientation)
                {
                    case PaperOrientation.Property.Portrate:
                        return Property.Degree0;
                    case PaperOrientation.Property.Landscape:
                        return Property.Degree90;
                    default:
                        return Property.Degree0;
                }
            }
        }

        /// <summary>
        /// 180° and 270° are the mounted angles, so they map to Enable; 0°, 90° and any unknown
        /// value map to Disable.
        /// </summary>
        public static VerticalMount.Property GetVerticalMount(Property paperRotation)
        {
            switch (paperRotation)
            {
                case Property.Degree0:
                    return VerticalMount.Property.Disable;
                case Property.Degree90:
                    return VerticalMount.Property.Disable;
                case Property.Degree180:
                    return VerticalMount.Property.Enable;
                case Property.Degree270:
                    return VerticalMount.Property.Enable;
                default:
                    return VerticalMount.Property.Disable;
            }
        }

        /// <summary>
        /// Angles 90° apart alternate orientation: 0° and 180° are Portrate, 90° and 270°
        /// Landscape; e.g. 270° gives Landscape with Enable, which GetPaperRotation turns back into
        /// 270°.
        /// </summary>
        public static PaperOrientation.Property GetPaperOrientation(Property paperRotation)
        {
            switch (paperRotation)
            {
                case Property.Degree0:
                    return PaperOrientation.Property.Portrate;
                case Property.Degree90:
                    return PaperOrientation.Property.Landscape;
                case Property.Degree180:
                    return PaperOrientation.Property.Portrate;
                case Property.Degree270:
                    return PaperOrientation.Property.Landscape;
                default:
                    return PaperOrientation.Property.Portrate;
            }
        }
    }
}
