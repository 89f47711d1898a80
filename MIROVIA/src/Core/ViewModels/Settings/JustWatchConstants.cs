/*
 * Builds one static lookup from a short lowercase country code to a pair of strings. The first
 * string is an English country name. The second string is a word for search, either in a local
 * language or as plain "search". The table is built once, when the class is first used. It is
 * built in two steps: a literal dictionary is filled first, then it is re-sorted into the public
 * field.
 */
using System.Collections.Generic;
using System.Linq;

namespace MIROVIA.Core.ViewModels.Settings
{
	public static class JustWatchConstants
	{
		/// <summary>
		/// The collection initializer calls Add for each entry, so a repeated key would throw while
		/// the type initializes. OrderBy sorts the entries by Item1, the country name, and
		/// ToDictionary copies them into a new dictionary, which starts with Argentina and ends
		/// with Venezuela. ToDictionary gets no comparer here, so key lookups are case-sensitive:
		/// Mappings["fr"] yields ("France", "Recherche"), while "FR" throws KeyNotFoundException
		/// from the indexer and returns false from TryGetValue. Sorting changes only the order in
		/// which the entries are listed, not how lookups work.
		/// </summary>
		public readonly static Dictionary<string, System.Tuple<string,string>> Mappings = new Dictionary<string, System.Tuple<string,string>>() {
			{"ca", new System.Tuple<string, string>("Canada", "search")},
			{"mx",new System.Tuple<string, string>("Mexico", "buscar")},
			{"us", new System.Tuple<string, string>("USA", "search")},
			{"ar", new System.Tuple<string, string>("Argentina","buscar")},
			{"br", new System.Tuple<string, string>("Brazil" ,"busca")},
			{"cl", new System.Tuple<string, string>("Chile" ,"buscar")},
			{"co", new System.Tuple<string, string>("Colombia","buscar")},
			{"ec", new System.Tuple<string, string>("Ecuador" ,"buscar")},
			{"pe", new System.Tuple<string, string>("Peru" ,"buscar")},
			{"ve", new System.Tuple<string, string>("Venezuela" ,"buscar")},
			{"at", new System.Tuple<string, string>("Austria","suche")},
			{"be", new System.Tuple<string, string>("Belgium","search")},
			{"cz", new System.Tuple<string, string>("Czech Republic","vyhledání")},
			{"dk", new System.Tuple<string, string>("Denmark","search")},
			{"ee", new System.Tuple<string, string>("Estonia","search")},
			{"fi", new System.Tuple<string, string>("Finland","etsi")},
			{"fr", new System.Tuple<string, string>("France","Recherche")},
			{"de", new System.Tuple<string, string>("Germany","suche")},
			{"gr", new System.Tuple<string, string>("Greece","search")},
			{"hu", new System.Tuple<string, string>("Hungary", "search")},
			{"ie", new System.Tuple<string, string>("Ireland" ,"search")},
			{"it", new System.Tuple<string, string>("Italy" ,"cerca")},
			{"lv", new System.Tuple<string, string>("Latvia" ,"search")},
			{"lt", new System.Tuple<string, string>("Lithuania" ,"search")},
			{"nl", new System.Tuple<string, string>("Netherlands" ,"search")},
			{"no", new System.Tuple<string, string>("Norway" ,"search")},
			{"pl", new System.Tuple<string, string>("Poland" ,"search")},
			{"pt", new System.Tuple<string, string>("Portugal" ,"busca")},
			{"ro", new System.Tuple<string, string>("Romania" ,"search")},
			{"ru", new System.Tuple<string, string>("Russia" ,"поиск")},
			{"es", new System.Tuple<string, string>("Spain" ,"buscar")},
			{"se", new System.Tuple<string, string>("Sweden" ,"search")},
			{"ch", new System.Tuple<string, string>("Switzerland" ,"suche")},
			{"uk", new System.Tuple<string, string>("United Kingdom","search")},
			{"in", new System.Tuple<string, string>("India" ,"search")},
			{"id", new System.Tuple<string, string>("Indonesia" ,"search")},
			{"jp", new System.Tuple<string, string>("Japan","検索")},
			{"my", new System.Tuple<string, string>("Malaysia" ,"search")},
			{"ph", new System.Tuple<string, string>("Philippines","search")},
			{"sg", new System.Tuple<string, string>("Singapore","search")},
			{"kr", new System.Tuple<string, string>("South Korea","검색")},
			{"th", new System.Tuple<string, string>("Thailand","search" )},
			{"tr", new System.Tuple<string, string>("Turkey","arama")},
			{"za", new System.Tuple<string, string>("South Africa","search")},
			{"au", new System.Tuple<string, string>("Australia","search")},
			{"nz", new System.Tuple<string, string>("New Zealand","search")},
		}.OrderBy(k => k.Value.Item1).ToDictionary(k => k.Key, k => k.Value);
	}
}
