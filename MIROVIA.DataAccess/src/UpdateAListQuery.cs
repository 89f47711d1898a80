namespace MIROVIA.DataAccess
{
    /// <summary>Changes the name and description of one of the user's lists.</summary>
    public class UpdateAListQuery : CreateAListQuery
    {
        public UpdateAListQuery(string listId, string name, string description) : base(listId, name, description)
        {
        }
    }
}
