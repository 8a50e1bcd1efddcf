/*
 * Maps each PrinterModelId value to a display string through a single switch. The first value maps
 * to "None", and every value the switch does not list maps to an empty string. Callers never
 * receive null, so the result can be compared or concatenated without a null check.
 */
using MivaDex.VelvoRia.Internal.Enum;

namespace MivaDex.VelvoRia.Internal.Enum
{
    internal static class ModelNameExtensions
    {
        /// <summary>
        /// An extension method, so it reads as model.ToModelName(). Adding an enum member without
        /// adding a case here makes that member return an empty string, not a name.
        /// </summary>
        internal static string ToModelName(this PrinterModelId model)
        {
            switch (model)
            {
                // Each case returns a literal; the strings are not derived from the member names.
                case PrinterModelId.a:
                    return "None";
                case PrinterModelId.b:
                    return "MCL21CWBI";
                case PrinterModelId.c:
                    return "MCL21CI";
                case PrinterModelId.d:
                    return "MCL32CBI";
                case PrinterModelId.e:
                    return "MCL32CI";
                case PrinterModelId.f:
                    return "MCP31LB";
                case PrinterModelId.g:
                    return "MCP31L";
                case PrinterModelId.h:
                    return "MCP31CB";
                case PrinterModelId.i:
                    return "MCP31C";
                case PrinterModelId.j:
                    return "MCP31CI";
                case PrinterModelId.k:
                    return "MCP31CBI";
                case PrinterModelId.l:
                    return "MCP30";
                case PrinterModelId.m:
                    return "MCP21LB";
                case PrinterModelId.n:
                    return "MCP20B";
                case PrinterModelId.o:
                    return "MCP20";
                case PrinterModelId.p:
                    return "POP10";
                case PrinterModelId.q:
                    return "POP10CI";
                case PrinterModelId.r:
                    return "POP10CBI";
                case PrinterModelId.s:
                    return "TSP143IV-UE";
                case PrinterModelId.t:
                    return "TSP143IV-UE SK";
                case PrinterModelId.u:
                    return "TSP143IV-UEWB";
                case PrinterModelId.v:
                    return "TSP143IV-UEWB SK";
                case PrinterModelId.w:
                    return "TSP143IIILAN";
                case PrinterModelId.x:
                    return "TSP143IIIW";
                case PrinterModelId.y:
                    return "TSP143IIIBI";
                case PrinterModelId.z:
                    return "TSP143IIIU";
                case PrinterModelId.aa:
                    return "BSC10II-UE";
                case PrinterModelId.ab:
                    return "BSC10II-U";
                case PrinterModelId.ac:
                    return "MCD10UEWB";
                // The default branch covers values outside the listed members, including numeric
                // casts that match no member.
                default:
                    return "";
            }
        }
    }
}
