/*
 * The Id setter turns null or empty into a new 32-hex-digit GUID without hyphens. The
 * parameterless constructor leaves Id null.
 */
using System;
using SQLite;

namespace MIROVIA.Domain
{
	public class ModelBaseWithId
	{
		public ModelBaseWithId()
		{
		}

		public ModelBaseWithId(string g)
		{
			Id = g;
		}

		private string _id;

		[PrimaryKey]
		public string Id
		{
			get { return _id; }
			set
			{
				_id = string.IsNullOrEmpty(value)
					? Guid.NewGuid().ToString("N")
					: value;
			}
		}
	}
}
