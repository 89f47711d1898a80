/*
 * A page of comments that is itself the comment list, plus the PaginationInfo that the get queries
 * use to number each comment.
 */
using System.Collections.Generic;
using MIROVIA.Domain;

namespace MIROVIA.DataAccess
{
    public class CommentsResultPage : List<Comment>, IPaginatedResult
    {
        public PaginationInfo PaginationInfo { get; set; }
    }
}
