/*
 * Turns a fluid name into an id with EntityDescriberAttribute.StringToId, then uses a string
 * switch to build a new refrigerant object for that id. It also holds two lazily built static
 * arrays of display names and ids that are aligned by index. The switch returns a fresh instance
 * on every call, so sharing instances is left to callers such as the cached provider. The provider
 * pairs the two arrays by position to build its UI options. Every id in the id array has a
 * matching case label, so each listed id resolves.
 */
using BrateVik.Core.Refrigerants.Fluids;
using System;

namespace BrateVik.Core.Refrigerants
{
    public class RALNEZORefrigerantsNavigator
    {
        /// <summary>
        /// Whatever this returns is the key both for the switch below and for the cached provider's
        /// dictionary. The case labels are all lowercase and C# string switches compare ordinally
        /// and case-sensitively, so only ids in exactly that form match.
        /// </summary>
        public static string FluidNameToId(string text)
             => EntityDescriberAttribute.StringToId(text);


        /// <summary>
        /// fluidId is written before the switch runs. Because an out argument refers to the
        /// caller's variable, the caller keeps the converted id even when the method throws for an
        /// unknown id.
        /// </summary>
        public static IRefrigerant GetRefrigerant(string fluid, out string fluidId)
        {
            fluidId = FluidNameToId(fluid);

            // Each label returns directly, so there is no fallthrough. The labels follow ordinal
            // string order, as do the two arrays below, but matching does not depend on that
            // order.
            switch (fluidId)
            {
                // Each hit constructs a new object. Calling this twice with "r11" gives two
                // distinct R11 instances.
                case "r11":
                    return new R11();
                case "r114":
                    return new R114();
                case "r1150":
                    return new R1150();
                case "r12":
                    return new R12();
                case "r123":
                    return new R123();
                // The id is accepted with or without parentheses: both "r1233zde" and "r1233zd(e)"
                // return R1233zde. The id array lists only the parenthesized form.
                case "r1233zde":
                case "r1233zd(e)":
                    return new R1233zde();
                case "r1234yf":
                    return new R1234yf();
                // The same alias pattern applies here: "r1234zee" and "r1234ze(e)" both return
                // R1234zee.
                case "r1234zee":
                case "r1234ze(e)":
                    return new R1234zee();
                case "r124":
                    return new R124();
                case "r125":
                    return new R125();
                case "r1270":
                    return new R1270();
                case "r13":
                    return new R13();
                // "r1336mzzz" and "r1336mzz(z)" are aliases for R1336mzzz.
                case "r1336mzzz":
                case "r1336mzz(z)":
                    return new R1336mzzz();
                case "r134a":
                    return new R134a();
                // The id is lowercase while the class name uses an uppercase B. The mapping is
                // explicit here, so class-name casing never affects matching.
                case "r13b1":
                    return new R13B1();
                case "r14":
                    return new R14();
                case "r141b":
                    return new R141b();
                case "r142b":
                    return new R142b();
                case "r152a":
                    return new R152a();
                case "r170":
                    return new R170();
                case "r22":
                    return new R22();
                case "r227ea":
                    return new R227ea();
                case "r23":
                    return new R23();
                case "r236ea":
                    return new R236ea();
                case "r236fa":
                    return new R236fa();
                case "r245fa":
                    return new R245fa();
                case "r290":
                    return new R290();
                case "r32":
                    return new R32();
                // From here on, ids with a letter suffix map to classes with an uppercase suffix.
                // For example, "r401a" returns R401A, and the display-name array uses the same
                // "R401A" form.
                case "r401a":
                    return new R401A();
                case "r401b":
                    return new R401B();
                case "r402a":
                    return new R402A();
                case "r402b":
                    return new R402B();
                case "r403b":
                    return new R403B();
                case "r404a":
                    return new R404A();
                case "r406a":
                    return new R406A();
                case "r407a":
                    return new R407A();
                case "r407b":
                    return new R407B();
                case "r407c":
                    return new R407C();
                case "r407f":
                    return new R407F();
                case "r407h":
                    return new R407H();
                case "r408a":
                    return new R408A();
                case "r409a":
                    return new R409A();
                case "r409b":
                    return new R409B();
                // "r41" sits between "r409b" and "r410a" because the order is ordinal by
                // character, not numeric.
                case "r41":
                    return new R41();
                case "r410a":
                    return new R410A();
                case "r413a":
                    return new R413A();
                case "r414b":
                    return new R414B();
                case "r416a":
                    return new R416A();
                case "r417a":
                    return new R417A();
                case "r417c":
                    return new R417C();
                case "r420a":
                    return new R420A();
                case "r421a":
                    return new R421A();
                case "r422a":
                    return new R422A();
                case "r422b":
                    return new R422B();
                case "r422c":
                    return new R422C();
                case "r422d":
                    return new R422D();
                case "r424a":
                    return new R424A();
                case "r426a":
                    return new R426A();
                case "r427a":
                    return new R427A();
                case "r428a":
                    return new R428A();
                case "r434a":
                    return new R434A();
                case "r436a":
                    return new R436A();
                case "r436b":
                    return new R436B();
                case "r436c":
                    return new R436C();
                case "r437a":
                    return new R437A();
                case "r438a":
                    return new R438A();
                case "r441a":
                    return new R441A();
                case "r442a":
                    return new R442A();
                case "r443a":
                    return new R443A();
                case "r444a":
                    return new R444A();
                case "r444b":
                    return new R444B();
                case "r445a":
                    return new R445A();
                case "r448a":
                    return new R448A();
                case "r449a":
                    return new R449A();
                case "r449b":
                    return new R449B();
                case "r450a":
                    return new R450A();
                case "r452a":
                    return new R452A();
                case "r452b":
                    return new R452B();
                case "r453a":
                    return new R453A();
                case "r454a":
                    return new R454A();
                case "r454b":
                    return new R454B();
                case "r454c":
                    return new R454C();
                case "r455a":
                    return new R455A();
                case "r458a":
                    return new R458A();
                case "r466a":
                    return new R466A();
                case "r469a":
                    return new R469A();
                case "r470a":
                    return new R470A();
                case "r470b":
                    return new R470B();
                case "r471a":
                    return new R471A();
                case "r472a":
                    return new R472A();
                case "r472b":
                    return new R472B();
                case "r473a":
                    return new R473A();
                // Short ids such as "r50" are whole labels, so "r50" does not match "r500" or
                // "r502" by prefix.
                case "r50":
                    return new R50();
                case "r500":
                    return new R500();
                case "r502":
                    return new R502();
                case "r503":
                    return new R503();
                case "r507":
                    return new R507();
                case "r508b":
                    return new R508B();
                case "r511a":
                    return new R511A();
                case "r513a":
                    return new R513A();
                case "r513b":
                    return new R513B();
                case "r514a":
                    return new R514A();
                case "r515a":
                    return new R515A();
                case "r515b":
                    return new R515B();
                case "r516a":
                    return new R516A();
                case "r600":
                    return new R600();
                // Unlike the blends above, these classes keep a lowercase suffix: "r600a" returns
                // R600a and "r601a" returns R601a.
                case "r600a":
                    return new R600a();
                case "r601":
                    return new R601();
                case "r601a":
                    return new R601a();
                case "r702":
                    return new R702();
                case "r717":
                    return new R717();
                case "r718":
                    return new R718();
                case "r723":
                    return new R723();
                case "r728":
                    return new R728();
                case "r729":
                    return new R729();
                case "r732":
                    return new R732();
                case "r744":
                    return new R744();
                // "r744a" is a separate id from "r744" and returns a different class, R744A.
                case "r744a":
                    return new R744A();
                // This is the only label beginning "re". Any id needs this exact prefix to reach
                // RE170.
                case "re170":
                    return new RE170();

                // The message quotes the converted id, not the text that was passed in, while the
                // parameter name reported is fluid. For instance, an id of "r999" throws
                // ArgumentException quoting 'r999'. TryGetRefrigerant in the provider catches this
                // and returns false.
                default:
                    throw new ArgumentException($"No refrigerant found with the Id: '{fluidId}'", nameof(fluid));
            }
        }
        /// <summary>
        /// Display names, built once on first access. Every caller of AvailableRefrigerants gets
        /// this same array object, so changing an element changes it for every later reader. Entry
        /// i must be the display form of entry i in AvailableRefrigerantIdsCache, because the
        /// provider reads both arrays with one index.
        /// </summary>
        public static Lazy<string[]> AvailableRefrigerantsCache = new Lazy<string[]>(() => new string[] {
            "R11",
            "R114",
            "R1150",
            "R12",
            "R123",
            "R1233zd(E)",
            "R1234yf",
            "R1234ze(E)",
            "R124",
            "R125",
            "R1270",
            "R13",
            "R1336mzz(Z)",
            "R134a",
            "R13B1",
            "R14",
            "R141b",
            "R142b",
            "R152a",
            "R170",
            "R22",
            "R227ea",
            "R23",
            "R236ea",
            "R236fa",
            "R245fa",
            "R290",
            "R32",
            "R401A",
            "R401B",
            "R402A",
            "R402B",
            "R403B",
            "R404A",
            "R406A",
            "R407A",
            "R407B",
            "R407C",
            "R407F",
            "R407H",
            "R408A",
            "R409A",
            "R409B",
            "R41",
            "R410A",
            "R413A",
            "R414B",
            "R416A",
            "R417A",
            "R417C",
            "R420A",
            "R421A",
            "R422A",
            "R422B",
            "R422C",
            "R422D",
            "R424A",
            "R426A",
            "R427A",
            "R428A",
            "R434A",
            "R436A",
            "R436B",
            "R436C",
            "R437A",
            "R438A",
            "R441A",
            "R442A",
            "R443A",
            "R444A",
            "R444B",
            "R445A",
            "R448A",
            "R449A",
            "R449B",
            "R450A",
            "R452A",
            "R452B",
            "R453A",
            "R454A",
            "R454B",
            "R454C",
            "R455A",
            "R458A",
            "R466A",
            "R469A",
            "R470A",
            "R470B",
            "R471A",
            "R472A",
            "R472B",
            "R473A",
            "R50",
            "R500",
            "R502",
            "R503",
            "R507",
            "R508B",
            "R511A",
            "R513A",
            "R513B",
            "R514A",
            "R515A",
            "R515B",
            "R516A",
            "R600",
            "R600a",
            "R601",
            "R601a",
            "R702",
            "R717",
            "R718",
            "R723",
            "R728",
            "R729",
            "R732",
            "R744",
            "R744A",
            "RE170",
        });

        /// <summary>
        /// Each entry is the lowercase form of the display name at the same index, for example
        /// "R1233zd(E)" and "r1233zd(e)". Adding a refrigerant needs a case label above plus an
        /// entry at the same position in both arrays; otherwise the UI model pairs the wrong name
        /// or indexes past the end.
        /// </summary>
        public static Lazy<string[]> AvailableRefrigerantIdsCache = new Lazy<string[]>(() => new string[] {
            "r11",
            "r114",
            "r1150",
            "r12",
            "r123",
            "r1233zd(e)",
            "r1234yf",
            "r1234ze(e)",
            "r124",
            "r125",
            "r1270",
            "r13",
            "r1336mzz(z)",
            "r134a",
            "r13b1",
            "r14",
            "r141b",
            "r142b",
            "r152a",
            "r170",
            "r22",
            "r227ea",
            "r23",
            "r236ea",
            "r236fa",
            "r245fa",
            "r290",
            "r32",
            "r401a",
            "r401b",
            "r402a",
            "r402b",
            "r403b",
            "r404a",
            "r406a",
            "r407a",
            "r407b",
            "r407c",
            "r407f",
            "r407h",
            "r408a",
            "r409a",
            "r409b",
            "r41",
            "r410a",
            "r413a",
            "r414b",
            "r416a",
            "r417a",
            "r417c",
            "r420a",
            "r421a",
            "r422a",
            "r422b",
            "r422c",
            "r422d",
            "r424a",
            "r426a",
            "r427a",
            "r428a",
            "r434a",
            "r436a",
            "r436b",
            "r436c",
            "r437a",
            "r438a",
            "r441a",
            "r442a",
            "r443a",
            "r444a",
            "r444b",
            "r445a",
            "r448a",
            "r449a",
            "r449b",
            "r450a",
            "r452a",
            "r452b",
            "r453a",
            "r454a",
            "r454b",
            "r454c",
            "r455a",
            "r458a",
            "r466a",
            "r469a",
            "r470a",
            "r470b",
            "r471a",
            "r472a",
            "r472b",
            "r473a",
            "r50",
            "r500",
            "r502",
            "r503",
            "r507",
            "r508b",
            "r511a",
            "r513a",
            "r513b",
            "r514a",
            "r515a",
            "r515b",
            "r516a",
            "r600",
            "r600a",
            "r601",
            "r601a",
            "r702",
            "r717",
            "r718",
            "r723",
            "r728",
            "r729",
            "r732",
            "r744",
            "r744a",
            "re170",
        });
    };
}
