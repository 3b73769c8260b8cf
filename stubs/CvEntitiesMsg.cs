// Stand-in for the product's outside library CvEntitiesMsg: only the members that src/ uses.
namespace CvEntitiesMsg
{
    public class GenericEntity
    {
        public int userId;
        public int shareId;
        public string shareName;
    }
}
