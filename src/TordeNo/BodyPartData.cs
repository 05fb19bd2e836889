/*
 * Static score tables for skeleton parts: one array each for the head and torso, and two each for
 * arms and legs. Each entry pairs an uppercase label with a base score.
 */
namespace TordeNo
{
    /// <summary>
    /// A plain value pair; the constructor sets both fields.
    /// </summary>
    struct BodyParts
    {
        public BodyParts(string _name, int _score){name = _name; baseScore = _score;}
        public string name;
        public int baseScore;
    };

    static class BodyPartData
    {
        /// <summary>
        /// In every table the entries run in ascending base score; for example this one goes from 5
        /// to 15.
        /// </summary>
        public static BodyParts[] leg1Data = { new BodyParts("KNEE", 5)
                                             , new BodyParts("FEMUR", 15)

                                             };
        public static BodyParts[] leg2Data = { new BodyParts("TOE", 5)
                                             , new BodyParts("FOOT", 15)
                                             , new BodyParts("LEG", 25)

                                             };
        public static BodyParts[] arm1Data = { new BodyParts("ELBOW",   5)
                                             , new BodyParts("SHOULDER", 15)

                                             };
        public static BodyParts[] arm2Data = { new BodyParts("FINGER",   5)
                                             , new BodyParts("HAND",    10)
                                             , new BodyParts("ARM",     15)

                                             };
        /// <summary>
        /// The head table has the most entries, four, and the highest single score, 40 for the
        /// neck.
        /// </summary>
        public static BodyParts[] headData = { new BodyParts("TOOTH", 5)
                                             , new BodyParts("NOSE",  10)
                                             , new BodyParts("SKULL", 20)
                                             , new BodyParts("NECK",  40)
                                             
                                             };
        public static BodyParts[] torsoData = { new BodyParts("RIB"     , 10)
                                              , new BodyParts("BACKBONE", 30)
                                             
                                              };


    };
}
