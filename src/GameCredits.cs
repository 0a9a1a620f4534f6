/*
 * Builds a fixed, ordered list of credit entries, each pairing a title key with the names listed
 * under it. The key is kept as given and turned into display text through Localization.Localize
 * only when Title is read. GetGameCredits builds every entry and list anew on each call, so a
 * caller can change its copy without affecting later calls. Entries whose key and only name are
 * both empty strings carry no text of their own and separate the groups of entries.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameCredits
{
	/// <summary>
	/// Holds the title key rather than display text; it is null only until the constructor assigns
	/// it.
	/// </summary>
	string title = null;
	
	/// <summary>
	/// Computed on every read from the stored key, so nothing is cached and each access calls
	/// Localize again.
	/// </summary>
	public string Title {
		get {
			return Localization.Localize(title);
		}
	}

	/// <summary>
	/// The constructor stores the caller's list reference without copying it, so later changes to
	/// that list show here too.
	/// </summary>
	public List<string> Names;

	/// <summary>
	/// Neither argument is checked, so a null key or a null names list is stored as is.
	/// </summary>
	public GameCredits(string _title, List<string> names)
	{
		title = _title;
		Names = names;
	}
	
	/// <summary>
	/// The order of the returned list is the order written here. Keys such as the special thanks
	/// key appear more than once; each entry is independent and no merging or de-duplication is
	/// done.
	/// </summary>
	public static List<GameCredits> GetGameCredits() {
		 return  new List<GameCredits>() {
				new GameCredits(string.Empty, new List<string>() {"PAC-MAN™ Friends" })	,
				new GameCredits(string.Empty, new List<string>() {string.Empty })	,
				new GameCredits("GAMECREDITS_published_by", new List<string>() {"JALRIVIA GALTANO Entertainment America Inc." })	,
				new GameCredits("GAMECREDITS_production", new List<string>() {"Sam Archer" })	,
				new GameCredits("GAMECREDITS_game_design", new List<string>() {"Dana Whitfield" })	,
				new GameCredits("GAMECREDITS_engineering", new List<string>() {"Owen Hartley",
																					"Lena Morrow",
																					"Ray Linden",
																					"Ivy Calder" })	,
				new GameCredits("GAMECREDITS_qaulity_assurance",new List<string>() {"Noel Brandt" })	,
				new GameCredits("GAMECREDITS_submission",new List<string>() {"Kim Rowe" })	,
				new GameCredits("GAMECREDITS_marketing",new List<string>() {"Tess Marlow" })	,
				new GameCredits("GAMECREDITS_analytics",new List<string>() {"Hugo Lassen",
														"Eli Norwood" })		,
				new GameCredits("GAMECREDITS_special_thanks",new List<string>() {"Ken Aoyama",
														"Paul Emery",
														"Nina Corbett",
														"Leo Fontaine",
														"Jun Takeda",
														"Ian Colby",
														"Ross Pemberton",
														"Sora Hayama",
														"Yumi Arakawa" })	,
				new GameCredits(string.Empty, new List<string>() {string.Empty })	,
				new GameCredits(string.Empty, new List<string>() {string.Empty })	,
				new GameCredits("GAMECREDITS_developed_by", new List<string>() {"ZALDEREX-GAMES Ltd." })	,
				new GameCredits("GAMECREDITS_producer", new List<string>() {"Oskar Lindqvist" })	,
				new GameCredits("GAMECREDITS_game_designer", new List<string>() {"Erik Hallberg" })	,
				new GameCredits("GAMECREDITS_programmer",  new List<string>() {"Nils Berglund",
													"Otto Sandberg",
													"Axel Nyberg" })		,
				new GameCredits("GAMECREDITS_graphic_designer",  new List<string>() {"Rune Ekstrom" })		,
				new GameCredits("GAMECREDITS_level_designer" ,  new List<string>() {"Erik Hallberg",
														"Lars Holmgren",
														"Rune Ekstrom" })	,
				new GameCredits("GAMECREDITS_qa_manager_title" ,  new List<string>() {"Tor Engstrom" })	,
				new GameCredits("GAMECREDITS_qa_lead_title" ,  new List<string>() {"Lars Holmgren" })	,
				new GameCredits("GAMECREDITS_qa",  new List<string>() {"Finn Dahl",
												"Mats Lund",
												"Kai Strand",
												"Ulf Moberg",
												"Sven Ahlgren" })		,
				new GameCredits(string.Empty, new List<string>() {string.Empty })	,
				new GameCredits(string.Empty, new List<string>() {string.Empty })	,
				new GameCredits("GAMECREDITS_qaulity_assurance_by", new List<string>() {"Jalrivia Galtano Entertainment Romania SRL." })	,
				new GameCredits("GAMECREDITS_production", new List<string>() {"Max Ferrand" })	,
				new GameCredits("GAMECREDITS_engineering", new List<string>() {"Clara Duval" })	,
				new GameCredits("GAMECREDITS_qaulity_assurance",  new List<string>() {"Remy Garnier",
														"Luc Perrin",
														"Theo Marchand",
														"Jules Renaud",
														"Bruno Caron",
														"Anton Pierre Vidal",
														"Emil Rene Lacroix",
														"Felix Henri Morel",
														"Girard Louis",
														"Lambert Pascal",
														"Mercier Denis",
														"Fabre Olivier",
														"Roux Celine",
														"Blanc Yves"})		,
				new GameCredits("GAMECREDITS_special_thanks",new List<string>() {"Marc Etienne Dumas",
																"Bertrand Gilles" }),
		};
	}
}
