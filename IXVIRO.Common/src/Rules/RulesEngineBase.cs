/*
 * Checks a chess-solving tournament against rating rules and builds a report made of tables whose
 * rows each hold an ID, a status, a localized rule text and a value. From picks a subclass by the
 * tournament's start date and sets Tourney and Cfg, which every other member reads, so instances
 * are meant to come from it. CreateReport always builds the basic R table; only if that table has
 * no error, the problems type is not NorealSolution and the coefficient is positive does it add
 * the norm, title, stipulation and category tables. ProblemsType and IsWCSCType share ErrMsg and
 * WCSCTable as scratch state, so the stipulation table that CreateReport adds is whatever the last
 * validation left there. CalcTourneyCategory runs the same checks without tables and returns the
 * category.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXVIRO.Common.Problems;
using IXVIRO.DataAccess;
using IXVIRO.Models.Abstractions;
using IXVIRO.Models.ConfigData.KeyDates;
using IXVIRO.Models.ConfigData.SolutionCheckerNS;
using IXVIRO.Models.Constants;
using IXVIRO.Models.DB;
using IXVIRO.Models.DB.Rounds;
using IXVIRO.Models.DB.Rules;
using IXVIRO.Models.DB.SolverResultNS;
using IXVIRO.Models.DB.TournamentNS;
using IXVIRO.Models.Enums;
using IXVIRO.Models.Rules;
using IXVIRO.Services.DB.LeagueDetails;
using MMUtil.Translation;
namespace IXVIRO.Common.Rules
{
	public abstract class RulesEngineBase
	{
		public virtual int MinNormQualifyingGroup { get; } = 5;

		protected XTournament Tourney { get; set; }

		protected WCfg Cfg { get; set; }

		/// <summary>
		/// Set by IsWCSCType: null unless the rounds hold exactly 18 problems in 6 rounds, and kept
		/// with its error rows even when later WCSC checks fail.
		/// </summary>
		protected Table WCSCTable { get; set; }

		/// <summary>
		/// Collects "- ...\r\n" lines from ProblemsType and IsWCSCType; each of them clears it
		/// first, so it only describes the latest validation.
		/// </summary>
		public string ErrMsg { get; set; }

		/// <summary>
		/// Builds the full report; every table after R depends on R having no Error row.
		/// </summary>
		public virtual RulesReport CreateReport()
		{
			BaseSection bs = new BaseSection
			{
				Headers = new List<IXVIRO.Models.Reports.HeaderMap>(10)
				{
					new IXVIRO.Models.Reports.HeaderMap("Country", Cfg[EM.CountryAbbr]),
					new IXVIRO.Models.Reports.HeaderMap("Date", Cfg[EM.Date]),
					new IXVIRO.Models.Reports.HeaderMap("Director", Cfg[EM.TournamentDirector]),
					new IXVIRO.Models.Reports.HeaderMap("Issue", Cfg[EM.Issue]),
					new IXVIRO.Models.Reports.HeaderMap("Missing", Cfg[EM.Missing]),
					new IXVIRO.Models.Reports.HeaderMap("Participants", Cfg[EM.Players]),
					new IXVIRO.Models.Reports.HeaderMap("Problems", Cfg[EM.Problems]),
					new IXVIRO.Models.Reports.HeaderMap("Tournament", Cfg[EM.Tournament]),
					new IXVIRO.Models.Reports.HeaderMap("UsedBefore", Cfg[EM.UsedBefore]),
					new IXVIRO.Models.Reports.HeaderMap("Younger5", Cfg[EM.Younger5])
				}
			};
			RulesReport rr = new RulesReport
			{
				Cfg = Cfg,
				Title = Tourney.Title(Cfg),
				Problems = ProblemReportItemList.Create2(Cfg, Tourney),
				BS = bs
			};
			rr.Initialize();
			// ProblemsValidation runs ProblemsType and with it IsWCSCType, so WCSCTable is fresh
			// before it is checked below.
			ProblemsDescription pd = ProblemsValidation();
			string stt = rr.Problems.YoungStr;
			// R3 is only judged when the problems were manually checked: Error if the
			// young-problem text is non-blank, otherwise Ok; in every other case it stays None.
			RuleStatus r3sts = ((Tourney.ProblemsEntered != EProblemsEntered.ManuallyChecked) ? RuleStatus.None : ((!string.IsNullOrWhiteSpace(stt)) ? RuleStatus.Error : RuleStatus.Ok));
			Table rt = CreateRTable(pd, r3sts, stt);
			rr.Tables.Add(rt);
			if (pd.Type != EProblemsType.NorealSolution && Tourney.Coefficient > 0f)
			{
				if (!rt.Rows.Exists((TableRow x) => x.Status == RuleStatus.Error))
				{
					// Women-title rows are included only for tournaments starting on or after the
					// Rhodes2021Changes date that have at least one official male solver in the
					// individual results.
					bool inclModuf = Tourney.StartDate >= Cfg.Rhodes2021Changes && Tourney.IndividualResults.Items.Exists((SolverResult x) => !x.Unofficial && x.S.Gender == EGender.Male);
					Table nt = CreateNTable(inclModuf, out var normsPossible);
					rr.Tables.Add(nt);
					if (normsPossible)
					{
						rr.Tables.Add(CreateTTable(inclModuf));
					}
					// The stipulation table is shown only for the 18-problem, 6-group layout, and
					// only if IsWCSCType got far enough to create it.
					if (pd.NumberOfProblems == 18 && pd.NumberOfGroups == 6 && WCSCTable != null)
					{
						rr.Tables.Add(WCSCTable);
					}
					switch (pd.Type)
					{
					case EProblemsType.NormalSolution:
						rr.Tables.Add(CreateOTable());
						break;
					default:
					{
						if (pd.Type != EProblemsType.HelpSelfMates)
						{
							break;
						}
						// An FM norm counts here only when norms are possible at all and the N2_FM
						// row in the norm table passed.
						bool fmn = normsPossible && nt["N2_FM"].Status == RuleStatus.Ok;
						rr.Tables.Add(CreateWTable(fmn));
						break;
					}
					}
				}
			}
			Table vt = CreateVTable();
			if (vt != null)
			{
				rr.Tables.Add(vt);
			}
			// The service is taken from the manager and released again once its league tables have
			// been appended.
			ILeagueDetailsService leagueService = Cfg.DSM.Get<ILeagueDetailsService>();
			rr.Tables.AddRange(leagueService.CreateRuleTables(Tourney.ID));
			Cfg.DSM.Release<ILeagueDetailsService>();
			return rr;
		}

		/// <summary>
		/// Passes when the rated solvers come from at least 3 distinct countries and the
		/// rated-solver count is at least 15.
		/// </summary>
		public virtual bool MeetNormsCriteria()
		{
			int plRated = Tourney.IndividualResults.GetNumberOfRatedSolvers();
			if (Tourney.IndividualResults.Rated.Select((SolverResult x) => x.S.Country).Distinct().Count() < 3)
			{
				return false;
			}
			if (plRated < 15)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Tournaments starting on or before the problem-verification date keep their stored type;
		/// later ones get the type recomputed from their rounds. A virtual performance treats
		/// NorealSolution as NormalSolution so a category can still be derived.
		/// </summary>
		public EProblemsType CalcProblemsType(bool virtualPerformance = false)
		{
			EProblemsType pt = ((Tourney.StartDate <= WC.kInitProblemVerificationDate) ? Tourney.ProblemsType : ProblemsType());
			if (virtualPerformance && pt == EProblemsType.NorealSolution)
			{
				pt = EProblemsType.NormalSolution;
			}
			return pt;
		}

		/// <summary>
		/// Does the same R-table evaluation as CreateReport without building the rest of the
		/// report; true when no R row is an Error.
		/// </summary>
		public bool IsRated()
		{
			ProblemsDescription pd = ProblemsValidation();
			string stt = ProblemReportItemList.Create(Cfg, Tourney).YoungStr;
			RuleStatus r3sts = ((Tourney.ProblemsEntered != EProblemsEntered.ManuallyChecked) ? RuleStatus.None : ((!string.IsNullOrWhiteSpace(stt)) ? RuleStatus.Error : RuleStatus.Ok));
			return !CreateRTable(pd, r3sts, stt).Rows.Exists((TableRow x) => x.Status == RuleStatus.Error);
		}

		/// <summary>
		/// Checks run from most to least demanding, and the first one that passes decides the
		/// category. In the non-virtual path an unrateable tournament also gets Category set to
		/// None, while a locked category is returned unchanged. A virtual performance skips these
		/// checks and only needs R2 (at least 10 rated solvers).
		/// </summary>
		public ECategory CalcTourneyCategory(bool virtualPerformance = false)
		{
			if (!virtualPerformance)
			{
				if (Tourney.ProblemsType == EProblemsType.NorealSolution || Tourney.Unrated || Tourney.Home)
				{
					return Tourney.Category = ECategory.None;
				}
				if (Tourney.CategoryLocked)
				{
					return Tourney.Category;
				}
				if (!IsRated())
				{
					return ECategory.None;
				}
			}
			else if (!Is_R2_Ok())
			{
				return ECategory.None;
			}
			// W40 comes before the problem type, so an ECSC or WCSC tag gives W40 whatever the
			// problems are.
			if (Is_W40_Ok())
			{
				return ECategory.W40;
			}
			switch (CalcProblemsType(virtualPerformance))
			{
			// Example: a tournament without an open tag but with at least 15 rated solvers from 3
			// countries and 5 rated at 2350 gets O15; failing either gives O10.
			case EProblemsType.NormalSolution:
				if (Is_O20_Ok())
				{
					return ECategory.O20;
				}
				if (Is_O15_Ok())
				{
					return ECategory.O15;
				}
				return ECategory.O10;
			// Helpmate/selfmate events fall through W30, W25 (5 solvers at 2300), W20 (2200), W15
			// (2100) to W10.
			case EProblemsType.HelpSelfMates:
				if (Is_W30_Ok())
				{
					return ECategory.W30;
				}
				if (Is_W25_Ok())
				{
					return ECategory.W25;
				}
				if (Is_W20_Ok())
				{
					return ECategory.W20;
				}
				if (Is_W15_Ok())
				{
					return ECategory.W15;
				}
				return ECategory.W10;
			default:
				return ECategory.None;
			}
		}

		/// <summary>
		/// The ChampionshipTitleStatus key date splits the rule sets: tournaments starting on or
		/// after it use N2Top5AvgRules, earlier ones OriginalRules.
		/// </summary>
		public static RulesEngineBase From(WCfg cfg, XTournament tourney)
		{
			RulesEngineBase re;
			KeyDateItemList kds = cfg.KeyDates;
			if (tourney.StartDate >= kds[EKeyDatesKey.ChampionshipTitleStatus].Date)
			{
				re = new N2Top5AvgRules();
			}
			else
			{
				re = new OriginalRules();
			}
			re.Tourney = tourney;
			re.Cfg = cfg;
			return re;
		}

		/// <summary>
		/// An event with the exact WCSC layout is HelpSelfMates straight away; otherwise the rounds
		/// are checked against the general limits and any collected message makes the type
		/// NorealSolution.
		/// </summary>
		public EProblemsType ProblemsType()
		{
			if (IsWCSCType())
			{
				return EProblemsType.HelpSelfMates;
			}
			// Clears what IsWCSCType left behind, so WCSC messages never reach callers once this
			// path is taken.
			ErrMsg = string.Empty;
			MRoundInfoList rsols = Tourney.Rounds;
			// Too few problems does not return at once; the message is kept and turns into
			// NorealSolution at the final check.
			if (rsols.NumberOfProblems < 12)
			{
				string text = ErrMsg;
				ErrMsg = text + "- The number of problems is less than 12!\r\n";
			}
			Dictionary<EProblemGroup, int> pg = rsols.ProblemGroups;
			int cnt = pg.Keys.Count;
			// Example: 4 distinct groups returns NorealSolution at once, so the per-group counts
			// are never checked.
			if (cnt < 5)
			{
				string text = ErrMsg;
				ErrMsg = text + "- There are only " + cnt.ToString() + " different groups (should be > 4)!\r\n";
				return EProblemsType.NorealSolution;
			}
			foreach (EProblemGroup g in pg.Keys)
			{
				// A message is added for each group holding 4 or more problems, so the same text
				// can appear more than once.
				if (pg[g] > 3)
				{
					string text = ErrMsg;
					ErrMsg = text + "- There are group(s) with more than 3 problems!\r\n";
				}
			}
			if (!(ErrMsg == string.Empty))
			{
				return EProblemsType.NorealSolution;
			}
			return EProblemsType.NormalSolution;
		}

		/// <summary>
		/// Row order is fixed: R1, R10, R11 and R12 take their status from the manual checks, R8 is
		/// always Ok, and R2 and R9 are added by their own helpers.
		/// </summary>
		protected virtual Table CreateRTable(ProblemsDescription pd, RuleStatus r3sts, string r3val)
		{
			Table rt = new Table
			{
				ID = "R",
				Header = Cfg[EM.RuleCriteriaSection]
			};
			rt.Add(new TableRow
			{
				ID = "R1",
				Status = Tourney.ManuallyCheckedRules.GetStatus("R1"),
				Rule = Cfg[EM.R1Rule],
				Value = "-"
			});
			Is_R2_Ok(rt);
			rt.Add(new TableRow
			{
				ID = "R3",
				Status = r3sts,
				Rule = Cfg[EM.R3Rule],
				Value = (string.IsNullOrWhiteSpace(r3val) ? "-" : r3val)
			});
			rt.Add(new TableRow
			{
				ID = "R4",
				Status = ((pd.NumberOfProblems > 11) ? RuleStatus.Ok : RuleStatus.Error),
				Rule = Cfg[EM.MinimalNrProblemsRule],
				Value = pd.NumberOfProblems.ToString()
			});
			rt.Add(new TableRow
			{
				ID = "R5",
				Status = (pd.ValidGroups ? RuleStatus.Ok : RuleStatus.Error),
				Rule = Cfg[EM.MaxNrProblemsSameGroupRule],
				Value = pd.Description
			});
			rt.Add(new TableRow
			{
				ID = "R6",
				Status = ((pd.NumberOfGroups > 4) ? RuleStatus.Ok : RuleStatus.Error),
				Rule = Cfg[EM.MinNrGroupsProblemsRule],
				Value = pd.NumberOfGroups.ToString()
			});
			rt.Add(new TableRow
			{
				ID = "R7",
				Status = ((pd.AbsMaxOfProblemsInOneGroup < 4) ? RuleStatus.Ok : RuleStatus.Error),
				Rule = Cfg[EM.MaxNrProblemsInSingleGroupRule],
				Value = pd.Description
			});
			rt.Add(new TableRow
			{
				ID = "R8",
				Status = RuleStatus.Ok,
				Rule = Cfg[EM.MinTimeForSolutionRule],
				Value = "-"
			});
			Is_R9_Ok(rt);
			rt.Add(new TableRow
			{
				ID = "R10",
				Status = Tourney.ManuallyCheckedRules.GetStatus("R10"),
				Rule = Cfg[EM.R10Rule],
				Value = "-"
			});
			rt.Add(new TableRow
			{
				ID = "R11",
				Status = Tourney.ManuallyCheckedRules.GetStatus("R11"),
				Rule = Cfg[EM.R11Rule],
				Value = "-"
			});
			rt.Add(new TableRow
			{
				ID = "R12",
				Status = Tourney.ManuallyCheckedRules.GetStatus("R12"),
				Rule = Cfg[EM.R12Rule],
				Value = "-"
			});
			return rt;
		}

		public bool Is_R2_Ok()
		{
			int result;
			return Is_R2_Ok(out result);
		}

		/// <summary>
		/// Needs at least 10 solvers with a rating; the count is returned even on failure so the R2
		/// row can show it.
		/// </summary>
		public bool Is_R2_Ok(out int nr)
		{
			nr = Tourney.IndividualResults.NumberOfSolversWithRating();
			if (nr < 10)
			{
				return false;
			}
			return true;
		}

		public bool Is_R2_Ok(Table rt)
		{
			bool b0 = Is_R2_Ok(out var nr);
			rt.Add(new TableRow
			{
				ID = "R2",
				Rule = Cfg[EM.MinimalNrSolversRule],
				Status = ((!b0) ? RuleStatus.Error : RuleStatus.Ok),
				Value = nr.ToString()
			});
			return b0;
		}

		public bool Is_R9_Ok()
		{
			if (Tourney.Rounds.PointsPerProblem != 5)
			{
				return false;
			}
			return true;
		}

		public bool Is_R9_Ok(Table ot)
		{
			// Passes only when every problem is worth exactly 5 points.
			bool q = Tourney.Rounds.PointsPerProblem == 5;
			ot.Add(new TableRow
			{
				ID = "R9",
				Status = (q ? RuleStatus.Ok : RuleStatus.Error),
				Rule = Cfg[EM.R9Rule],
				Value = "-"
			});
			return q;
		}

		/// <summary>
		/// The N1 and all N2 checks run before N3, and |= does not short-circuit, so every title
		/// row is always added. Norms are possible when N1 and N3 pass and at least one title
		/// passes N2.
		/// </summary>
		protected virtual Table CreateNTable(bool includeWomen, out bool normsPossible)
		{
			Table nt = new Table
			{
				ID = "N",
				Header = Cfg[EM.TheoreticalQualificationCriteriaSection]
			};
			bool knc = Is_N1_Ok(nt);
			bool kn2 = Is_N2_Ok(nt, "GM");
			kn2 |= Is_N2_Ok(nt, "IM");
			kn2 |= Is_N2_Ok(nt, "FM");
			if (includeWomen)
			{
				kn2 |= Is_N2_Ok(nt, "WGM");
				kn2 |= Is_N2_Ok(nt, "WIM");
				kn2 |= Is_N2_Ok(nt, "WFM");
			}
			bool n3 = Is_N3_Ok(nt);
			normsPossible = knc && kn2 && n3;
			// N4 rows reuse the N2 status of the same title instead of checking again, so an N2_
			// row must already exist for each title passed here.
			RuleStatus n2_stat = nt["N2_GM"].Status;
			Is_N4_Ok(nt, "GM", n2_stat);
			n2_stat = nt["N2_IM"].Status;
			Is_N4_Ok(nt, "IM", n2_stat);
			n2_stat = nt["N2_FM"].Status;
			Is_N4_Ok(nt, "FM", n2_stat);
			if (includeWomen)
			{
				n2_stat = nt["N2_WGM"].Status;
				Is_N4_Ok(nt, "WGM", n2_stat);
				n2_stat = nt["N2_WIM"].Status;
				Is_N4_Ok(nt, "WIM", n2_stat);
				n2_stat = nt["N2_WFM"].Status;
				Is_N4_Ok(nt, "WFM", n2_stat);
			}
			return nt;
		}

		public bool Is_N1_Ok()
		{
			int nbrRatSolvers;
			int diffCountries;
			return Is_N1_Ok(out nbrRatSolvers, out diffCountries);
		}

		/// <summary>
		/// Both counts come from the Rated list: at least 15 solvers and 3 distinct countries. The
		/// outs are filled before the checks, so callers can show them on failure.
		/// </summary>
		public bool Is_N1_Ok(out int nbrRatSolvers, out int diffCountries)
		{
			nbrRatSolvers = Tourney.IndividualResults.Rated.Count;
			diffCountries = Tourney.IndividualResults.Rated.ConvertAll((SolverResult x) => x.S.Country).Distinct().ToList()
				.Count;
			if (nbrRatSolvers < 15)
			{
				return false;
			}
			if (diffCountries < 3)
			{
				return false;
			}
			return true;
		}

		public bool Is_N1_Ok(Table nt, string ruleID = "N1")
		{
			bool b0 = Is_N1_Ok(out int nbrRatSolvers, out int diffCountries);
			nt.Add(new TableRow
			{
				ID = ruleID,
				Status = ((!b0) ? RuleStatus.Error : RuleStatus.Ok),
				Rule = Cfg[EM.NormRulesN1],
				Value = nbrRatSolvers.ToString() + "/" + diffCountries.ToString()
			});
			return b0;
		}

		public bool Is_N2_Ok(string title)
		{
			string n;
			EM msgID;
			float pr;
			return Is_N2_Ok(title, out n, out msgID, out pr);
		}

		/// <summary>
		/// Counts rated solvers strictly above the title's limit rating and passes at 5 or more.
		/// Example: for "FM" the limit is 2350, so a solver rated exactly 2350 is not counted.
		/// </summary>
		public virtual bool Is_N2_Ok(string title, out string val, out EM msgId, out float limit)
		{
			limit = GetLimitRating(title);
			// A copy of the out parameter is used in the lambda, since a lambda cannot capture an
			// out parameter.
			float limit_copy = limit;
			string alias = "N2_" + title;
			int uc = Tourney.IndividualResults.Rated.Where((SolverResult x) => x.SR.Rating > limit_copy).Count();
			val = uc.ToString();
			// The alias must be in AliasEMmap, or the lookup will not find a message for the
			// title.
			msgId = CO.AliasEMmap[alias];
			return uc > 4;
		}

		public virtual bool Is_N2_Ok(Table nt, string title)
		{
			bool b0 = Is_N2_Ok(title, out string n, out EM msgId, out float pr);
			string alias = "N2_" + title;
			nt.Add(new TableRow
			{
				ID = alias,
				Status = ((!b0) ? RuleStatus.Error : RuleStatus.Ok),
				Rule = Cfg[msgId].Replace("$(Number)", "5").Replace("$(Rating)", pr.ToString("0")),
				Value = n
			});
			return b0;
		}

		/// <summary>
		/// N3 passes only for a tournament held in a single location.
		/// </summary>
		public bool Is_N3_Ok()
		{
			if (Tourney.MultipleLocations)
			{
				return false;
			}
			return true;
		}

		public bool Is_N3_Ok(Table nt)
		{
			bool b0 = Is_N3_Ok();
			nt.Add(new TableRow
			{
				ID = "N3",
				Status = (b0 ? RuleStatus.Ok : RuleStatus.Error),
				Rule = Cfg[EM.SingleLocationRequiredRule],
				Value = "-"
			});
			return b0;
		}

		/// <summary>
		/// The performance rating shown is the limit plus 100, e.g. 2650 for GM. The count of rated
		/// solvers is shown only when the N2 status passed, otherwise "-".
		/// </summary>
		public bool Is_N4_Ok(Table nt, string title, RuleStatus status)
		{
			float rl = GetLimitRating(title);
			int ns = Tourney.IndividualResults.GetNumberOfRatedSolvers(rl);
			float rp = rl + 100f;
			string alias = "N4_";
			// GM, IM and FM use the men's message; any other title uses the women's message.
			alias = ((!(title == "GM") && !(title == "IM") && !(title == "FM")) ? (alias + "Women") : (alias + "Men"));
			EM msgId = CO.AliasEMmap[alias];
			nt.Add(new TableRow
			{
				ID = "N4_" + title,
				Status = status,
				Rule = Cfg[msgId].Replace("$(Norm)", title).Replace("$(PerfRating)", rp.ToString("0"))
					.Replace("$(Rating)", rl.ToString("0")),
				Value = ((status == RuleStatus.Ok) ? ns.ToString() : "-")
			});
			return status == RuleStatus.Ok;
		}

		/// <summary>
		/// Informational only: every row has status None and value "-", and the _W rows appear only
		/// when women's titles are included.
		/// </summary>
		protected virtual Table CreateTTable(bool includeWomen)
		{
			XStrManager xsm = Cfg.XSM;
			Table tt = new Table
			{
				ID = "T",
				Header = xsm[EM.Tournaments]
			};
			tt.Add(new TableRow
			{
				ID = "T1",
				Status = RuleStatus.None,
				Rule = xsm[EM.RequiredNrRoundsForMenRule],
				Value = "-"
			});
			if (includeWomen)
			{
				tt.Add(new TableRow
				{
					ID = "T1_W",
					Status = RuleStatus.None,
					Rule = xsm[EM.RequiredNrRoundsForWomenRule],
					Value = "-"
				});
			}
			tt.Add(new TableRow
			{
				ID = "T2",
				Status = RuleStatus.None,
				Rule = xsm[EM.RequiredCoefficientMenRule],
				Value = "-"
			});
			if (includeWomen)
			{
				tt.Add(new TableRow
				{
					ID = "T2_W",
					Status = RuleStatus.None,
					Rule = xsm[EM.RequiredCoefficientWomenRule],
					Value = "-"
				});
			}
			tt.Add(new TableRow
			{
				ID = "T3",
				Status = RuleStatus.None,
				Rule = xsm[EM.RequiredNrPlayersMenRule],
				Value = "-"
			});
			if (includeWomen)
			{
				tt.Add(new TableRow
				{
					ID = "T3_W",
					Status = RuleStatus.None,
					Rule = xsm[EM.RequiredNrPlayersWomenRule],
					Value = "-"
				});
			}
			tt.Add(new TableRow
			{
				ID = "T4",
				Status = RuleStatus.None,
				Rule = xsm[EM.PerformanceRatingRule],
				Value = "-"
			});
			return tt;
		}

		/// <summary>
		/// Each row after W40 gets the running result of those above it, so at most one W row can
		/// be Ok. Example: if W40 and W30 fail but W25 passes, ok becomes true, so W20, W15 and W10
		/// are shown as Error.
		/// </summary>
		protected virtual Table CreateWTable(bool fmNormsPossible)
		{
			Table wt = new Table
			{
				ID = "W",
				Header = Cfg[EM.W40Section]
			};
			bool ok = Is_W40_Ok(wt);
			ok |= Is_W30_Ok(wt, ok);
			ok |= Is_W25_Ok(wt, ok);
			ok |= Is_W20_Ok(wt, ok);
			ok |= Is_W15_Ok(wt, ok);
			wt.Add(new TableRow
			{
				ID = "W10",
				Status = ((!ok) ? RuleStatus.Ok : RuleStatus.Error),
				Rule = Cfg[EM.OtherwiseItIs_W10WithRatingRangeBetween1500And1699Rule],
				Value = "-"
			});
			return wt;
		}

		public bool Is_W40_Ok(out string tag)
		{
			// The tag name is looked up through the tournament's TagID; only "ECSC" and "WCSC"
			// pass.
			tag = Cfg.Tags[Tourney.TagID].Name;
			if (tag != "ECSC" && tag != "WCSC")
			{
				return false;
			}
			return true;
		}

		public bool Is_W40_Ok()
		{
			string cx;
			return Is_W40_Ok(out cx);
		}

		public bool Is_W40_Ok(Table wt)
		{
			bool q = Is_W40_Ok(out string tag);
			wt.Add(new TableRow
			{
				ID = "W40",
				Status = (q ? RuleStatus.Ok : RuleStatus.Error),
				Rule = Cfg[EM.W40Rule],
				Value = tag
			});
			return q;
		}

		public bool Is_W30_Ok()
		{
			// W30 needs the N1 condition, at least 5 solvers above the FM limit and a single
			// location.
			if (!Is_N1_Ok())
			{
				return false;
			}
			if (!Is_N2_Ok("FM"))
			{
				return false;
			}
			if (!Is_N3_Ok())
			{
				return false;
			}
			return true;
		}

		public bool Is_W30_Ok(Table wt, bool w40Ok)
		{
			// Even when it qualifies, W30 is marked Error once W40 has already passed.
			bool w30ok = Is_W30_Ok() && !w40Ok;
			wt.Add(new TableRow
			{
				ID = "W30",
				Status = (w30ok ? RuleStatus.Ok : RuleStatus.Error),
				Rule = Cfg[EM.W30Rule],
				Value = "-"
			});
			return w30ok;
		}

		public bool Is_W25_Ok(out int cnt)
		{
			// W25, W20 and W15 differ only in the rating passed here (2300, 2200, 2100), and each
			// needs a count of at least 5.
			cnt = Tourney.IndividualResults.GetNumberOfRatedSolvers(2300f);
			if (cnt < 5)
			{
				return false;
			}
			return true;
		}

		public bool Is_W25_Ok()
		{
			int cx;
			return Is_W25_Ok(out cx);
		}

		public bool Is_W25_Ok(Table wt, bool w30ok)
		{
			bool q = Is_W25_Ok(out int uc) && !w30ok;
			wt.Add(new TableRow
			{
				ID = "W25",
				Status = (q ? RuleStatus.Ok : RuleStatus.Error),
				Rule = Cfg[EM.W25Rule],
				Value = uc.ToString()
			});
			return q;
		}

		public bool Is_W20_Ok(out int cnt)
		{
			cnt = Tourney.IndividualResults.GetNumberOfRatedSolvers(2200f);
			if (cnt < 5)
			{
				return false;
			}
			return true;
		}

		public bool Is_W20_Ok()
		{
			int cx;
			return Is_W20_Ok(out cx);
		}

		public bool Is_W20_Ok(Table wt, bool w25ok)
		{
			bool q = Is_W20_Ok(out int uc) && !w25ok;
			wt.Add(new TableRow
			{
				ID = "W20",
				Status = (q ? RuleStatus.Ok : RuleStatus.Error),
				Rule = Cfg[EM.W20Rule],
				Value = uc.ToString()
			});
			return q;
		}

		public bool Is_W15_Ok(out int cnt)
		{
			cnt = Tourney.IndividualResults.GetNumberOfRatedSolvers(2100f);
			if (cnt < 5)
			{
				return false;
			}
			return true;
		}

		public bool Is_W15_Ok()
		{
			int cx;
			return Is_W15_Ok(out cx);
		}

		public bool Is_W15_Ok(Table wt, bool o20ok)
		{
			bool q = Is_W15_Ok(out int uc) && !o20ok;
			wt.Add(new TableRow
			{
				ID = "W15",
				Status = (q ? RuleStatus.Ok : RuleStatus.Error),
				Rule = Cfg[EM.W15Rule],
				Value = uc.ToString()
			});
			return q;
		}

		/// <summary>
		/// O20 and O15 are exclusive, and O10 is Ok only when both of them are Error.
		/// </summary>
		protected virtual Table CreateOTable()
		{
			Table ot = new Table
			{
				ID = "O",
				Header = Cfg[EM.CategorySection]
			};
			RuleStatus r0 = Is_O20_Ok(ot);
			RuleStatus r2 = Is_O15_Ok(ot, r0);
			ot.Add(new TableRow
			{
				ID = "O10",
				Status = ((r0 == RuleStatus.Error && r2 == RuleStatus.Error) ? RuleStatus.Ok : RuleStatus.Error),
				Rule = Cfg[EM.OtherwiseItIs_O10_WithRatingRangeBetween1500And1599Rule],
				Value = "-"
			});
			return ot;
		}

		public bool Is_O20_Ok()
		{
			// Only the "ECSC-Open" and "WCCC-Open" tags qualify for O20.
			string tag = Cfg.Tags[Tourney.TagID].Name;
			if (tag != "ECSC-Open" && tag != "WCCC-Open")
			{
				return false;
			}
			return true;
		}

		public RuleStatus Is_O20_Ok(Table ot)
		{
			bool q = Is_O20_Ok();
			RuleStatus r0 = (q ? RuleStatus.Ok : RuleStatus.Error);
			ot.Add(new TableRow
			{
				ID = "O20",
				Status = r0,
				Rule = Cfg[EM.O20Rule],
				Value = (q ? Tourney.Tag(Cfg) : "-")
			});
			return r0;
		}

		public bool Is_O15_Ok()
		{
			int nr2350;
			int nr;
			int nc;
			return Is_O15_Ok(out nr, out nc, out nr2350);
		}

		public bool Is_O15_Ok(out int nr, out int nc, out int n2350)
		{
			// The 2350 count is taken first and the N1 outs are copied before any return, so all
			// three outs are filled even when the check fails.
			n2350 = Tourney.IndividualResults.GetNumberOfRatedSolvers(2350f);
			int nrx;
			int ncx;
			bool b0v = Is_N1_Ok(out nrx, out ncx);
			nr = nrx;
			nc = ncx;
			if (!b0v)
			{
				return false;
			}
			if (n2350 < 5)
			{
				return false;
			}
			return true;
		}

		public RuleStatus Is_O15_Ok(Table ot, RuleStatus o20)
		{
			// O15 can be Ok only if O20 failed.
			bool q = Is_O15_Ok(out var nr, out var nc, out var n2350) && o20 == RuleStatus.Error;
			RuleStatus r2 = (q ? RuleStatus.Ok : RuleStatus.Error);
			ot.Add(new TableRow
			{
				ID = "O15",
				Status = r2,
				Rule = Cfg[EM.O15Rule],
				Value = nr.ToString() + "/" + nc.ToString() + "/" + n2350.ToString()
			});
			return r2;
		}

		/// <summary>
		/// The embedded-qualification table exists only for the two tag IDs below; for any other
		/// tag it returns null and CreateReport adds nothing.
		/// </summary>
		protected virtual Table CreateVTable()
		{
			switch (Tourney.TagID)
			{
			case 1005:
			case 1007:
			{
				Table vt = new Table
				{
					ID = "V",
					Header = Cfg[EM.EmbeddedQualifications]
				};
				int nc = Tourney.GetNumberOfDifferentTeamCountries(Cfg, out var cntrs);
				// V1 needs at least 7 distinct team countries; the value lists the count and, in
				// brackets, the countries.
				int minc = 7;
				string expl = Cfg[EM.MinNrCountries].Replace("{0}", minc.ToString());
				vt.Add(new TableRow
				{
					ID = "V1",
					Status = ((nc < minc) ? RuleStatus.Error : RuleStatus.Ok),
					Rule = Cfg[EM.NrCountries] + " - " + expl,
					Value = $"{nc} [{cntrs}]"
				});
				int ns = Tourney.GetNumberOfFullyRatedSolvers(out var y, out var men);
				// V2 needs at least 30 fully rated solvers and at least 10 for the second count.
				int minp = 30;
				int mine = 10;
				expl = Cfg[EM.PlayersUnderigh].Replace("{0}", minp.ToString()).Replace("{1}", mine.ToString());
				vt.Add(new TableRow
				{
					ID = "V2",
					Status = ((ns < minp || y < mine) ? RuleStatus.Error : RuleStatus.Ok),
					Rule = Cfg[EM.PlayersInTheTeam] + " - " + expl,
					Value = string.Format("{0}/{1} [{2}]", ns, y, men)
				});
				ns = Tourney.GetNumberOfQualifiedJuniors(out var j, out var cs);
				// From here on minp is 10 and minc depends on the start date; V3, V4 and V5 reuse
				// both values and the same explanation text.
				minp = 10;
				minc = IXVIRO.Models.Rules.RulesChanges.GetEcscWcsMinCountries(Tourney.StartDate);
				expl = Cfg[EM.Junior].Replace("{0}", minp.ToString()).Replace("{1}", minc.ToString());
				vt.Add(new TableRow
				{
					ID = "V3",
					Status = ((ns < minp || j < minc) ? RuleStatus.Error : RuleStatus.Ok),
					Rule = Cfg[EM.Juniors] + " - " + expl,
					Value = string.Format("{0}/{1} [{2}]", ns, j, cs)
				});
				ns = Tourney.GetNumberOfQualifiedSeniors(out var s, out var css);
				vt.Add(new TableRow
				{
					ID = "V4",
					Status = ((ns < minp || s < minc) ? RuleStatus.Error : RuleStatus.Ok),
					Rule = Cfg[EM.Seniors] + " - " + expl,
					Value = string.Format("{0}/{1} [{2}]", ns, s, css)
				});
				ns = Tourney.GetNumberOfQualifiedWomen(out var w, out var csss);
				vt.Add(new TableRow
				{
					ID = "V5",
					Status = ((ns < minp || w < minc) ? RuleStatus.Error : RuleStatus.Ok),
					Rule = Cfg[EM.Women] + " - " + expl,
					Value = string.Format("{0}/{1} [{2}]", ns, w, csss)
				});
				return vt;
			}
			default:
				return null;
			}
		}

		/// <summary>
		/// Maps a title to its rating limit; any other string throws, so only the six titles used
		/// by CreateNTable may be passed.
		/// </summary>
		protected float GetLimitRating(string title)
		{
			switch (title)
			{
			case "FM":
			case "WIM":
				return 2350f;
			case "GM":
				return 2550f;
			case "IM":
			case "WGM":
				return 2450f;
			case "WFM":
				return 2250f;
			default:
				throw new InvalidProgramException("[EX-4D0000F7] unexpected: " + title);
			}
		}

		/// <summary>
		/// Recognizes the WCSC layout: exactly 18 problems in 6 rounds, each round holding 3
		/// problems of a fixed group in a fixed time. It resets WCSCTable and ErrMsg, and returns
		/// false before building the table if the totals are wrong.
		/// </summary>
		protected bool IsWCSCType()
		{
			WCSCTable = null;
			ErrMsg = string.Empty;
			MRoundInfoList rsols = Tourney.Rounds;
			if (rsols.NumberOfProblems != 18)
			{
				string text = ErrMsg;
				ErrMsg = text + "- The number of problems is not 18!\r\n";
			}
			if (rsols.Items.Count != 6)
			{
				string text = ErrMsg;
				ErrMsg = text + "- The number of problems is not 6!\r\n";
			}
			if (ErrMsg != string.Empty)
			{
				return false;
			}
			WCSCTable = new Table
			{
				ID = "P",
				Header = M(EM.Stipulations)
			};
			WCSCTable.Add(new TableRow
			{
				ID = "P1",
				Status = RuleStatus.Ok,
				Rule = M(EM.ProblemWord) + " 1. - " + M(EM.TwoMovers) + " - 20 " + M(EM.MinuteShort),
				Value = string.Join("/", rsols[0].Stipulations)
			});
			WCSCTable.Add(new TableRow
			{
				ID = "P2",
				Status = RuleStatus.Ok,
				Rule = M(EM.ProblemWord) + " 2. - " + M(EM.ThreeMovers) + " - 60 " + M(EM.MinuteShort),
				Value = rsols[1].Stipulations
			});
			WCSCTable.Add(new TableRow
			{
				ID = "P3",
				Status = RuleStatus.Ok,
				Rule = M(EM.ProblemWord) + " 3. - " + M(EM.Study) + " - 100 " + M(EM.MinuteShort),
				Value = rsols[2].Stipulations
			});
			string ms;
			string mm;
			// Rounds 4 and 6 hold a selfmate and a helpmate in either order; the first stipulation
			// of round 4, upper-cased, decides which label goes on P4 and which on P6.
			if (rsols[3].Items[0].Stipulation.ToUpper().StartsWith("S"))
			{
				ms = M(EM.SelfMate);
				mm = M(EM.Helpmate);
			}
			else
			{
				ms = M(EM.Helpmate);
				mm = M(EM.SelfMate);
			}
			WCSCTable.Add(new TableRow
			{
				ID = "P4",
				Status = RuleStatus.Ok,
				Rule = M(EM.ProblemWord) + " 4. - " + ms + " - 50 " + M(EM.MinuteShort),
				Value = rsols[3].Stipulations
			});
			WCSCTable.Add(new TableRow
			{
				ID = "P5",
				Status = RuleStatus.Ok,
				Rule = M(EM.ProblemWord) + " 5. - " + M(EM.Moremover) + " - 80 " + M(EM.MinuteShort),
				Value = rsols[4].Stipulations
			});
			WCSCTable.Add(new TableRow
			{
				ID = "P6",
				Status = RuleStatus.Ok,
				Rule = M(EM.ProblemWord) + " 6. - " + mm + " - 50 " + M(EM.MinuteShort),
				Value = rsols[5].Stipulations
			});
			// Expected minutes per round, in the same order as the times written into the P1 to P6
			// rule texts.
			int[] mts = new int[6] { 20, 60, 100, 50, 80, 50 };
			for (int i = 0; i < 6; i++)
			{
				MRoundInfo ri = rsols.Items[i];
				string rid = "P" + (i + 1).ToString();
				// Each failing check overwrites the row value, so when several checks fail the
				// last one decides what is shown.
				TableRow tr = WCSCTable[rid];
				if (ri.MaxTime != mts[i])
				{
					ErrMsg = ErrMsg + "- The maximum time of round " + (i + 1).ToString() + ". is invalid (!=" + mts[i].ToString() + ")\r\n";
					tr.Status = RuleStatus.Error;
					tr.Value = "T" + ri.MaxTime.ToString();
				}
				if (ri.NumberOfProblems != 3)
				{
					ErrMsg = ErrMsg + "- The # of problems in round " + (i + 1).ToString() + ". is not 3!\r\n";
					tr.Status = RuleStatus.Error;
					tr.Value = ri.NumberOfProblems.ToString() + "?";
				}
				EProblemGroup pg = ri.ProblemGroup;
				// Cases 0 to 3 and 5 end with continue; only round 5 (index 4) leaves the switch
				// and reaches the moremover check below.
				switch (i)
				{
				default:
					continue;
				case 0:
					if (pg == EProblemGroup.TwoMovers)
					{
						continue;
					}
					ErrMsg += "- The round 1. should be twomovers!\r\n";
					tr.Status = RuleStatus.Error;
					tr.Value = ri.Stipulations;
					continue;
				case 1:
					if (pg == EProblemGroup.ThreeMovers)
					{
						continue;
					}
					ErrMsg += "- The round 2. should be threemovers!\r\n";
					tr.Status = RuleStatus.Error;
					tr.Value = ri.Stipulations;
					continue;
				case 2:
					if (pg == EProblemGroup.Endgames)
					{
						continue;
					}
					ErrMsg += "- The round 3. should be endgames!\r\n";
					tr.Status = RuleStatus.Error;
					tr.Value = ri.Stipulations;
					continue;
				case 3:
				case 5:
					switch (pg)
					{
					case EProblemGroup.HelpMates:
						if (!ri.ContainsHM2)
						{
							ErrMsg += "- Missing H#2 in helpmates round!\r\n";
							tr.Status = RuleStatus.Error;
							// A helpmate round must contain an H#2, an H#3 and a longer helpmate;
							// each missing one adds its own message.
							tr.Value = ri.Stipulations + " ?H#2";
						}
						if (!ri.ContainsHM3)
						{
							ErrMsg += "- Missing H#3 in helpmates round!\r\n";
							tr.Status = RuleStatus.Error;
							tr.Value = ri.Stipulations + " ?H#3";
						}
						if (!ri.ContainsHMN)
						{
							ErrMsg += "- Missing H#n in helpmates round!\r\n";
							tr.Status = RuleStatus.Error;
							tr.Value = ri.Stipulations + " ?H#>2";
						}
						continue;
					case EProblemGroup.SelfMates:
						if (!ri.ContainsSM2)
						{
							ErrMsg += "- Missing S#2 in selfmates round!\r\n";
							tr.Status = RuleStatus.Error;
							tr.Value = ri.Stipulations + " ?S#2";
						}
						if (!ri.ContainsSM3)
						{
							ErrMsg += "- Missing S#3 in selfmates round!\r\n";
							tr.Status = RuleStatus.Error;
							tr.Value = ri.Stipulations + " ?S#3";
						}
						if (!ri.ContainsSMN)
						{
							ErrMsg += "- Missing S#n in selfmates round!\r\n";
							tr.Status = RuleStatus.Error;
							tr.Value = ri.Stipulations + " ?S#>3";
						}
						continue;
					default:
						ErrMsg = ErrMsg + "- The round " + (i + 1) + ". should be either helpmates or selfmates!\r\n";
						tr.Status = RuleStatus.Error;
						tr.Value = ri.Stipulations + " ?(H#|S#)";
						continue;
					}
				case 4:
					break;
				}
				if (pg != EProblemGroup.Moremovers)
				{
					ErrMsg += "- The round 5. should be moremovers!\r\n";
					tr.Status = RuleStatus.Error;
					tr.Value = ri.Stipulations + " ?#n";
				}
				else
				{
					// The moremover round needs a #4 and at least one problem of more than 4
					// moves.
					if (!ri.ContainsM4)
					{
						ErrMsg += "- Missing #4 in moremovers round!\r\n";
						tr.Status = RuleStatus.Error;
						tr.Value = ri.Stipulations + " ?#4";
					}
					if (!ri.ContainsM5P)
					{
						ErrMsg += "- Missing one moremover with more than 4 moves!\r\n";
						tr.Status = RuleStatus.Error;
						tr.Value = ri.Stipulations + " ?#>4";
					}
				}
			}
			// Rounds 4 and 6 must be different groups; if both are helpmates or both selfmates,
			// both rows are marked with a trailing "?".
			if (rsols.Items[3].ProblemGroup == rsols.Items[5].ProblemGroup)
			{
				ErrMsg = ErrMsg + "- Rounds 4. and 6. are duplicate(" + rsols.Items[3].ProblemGroup.ToString().ToLower() + ")!\r\n";
				TableRow row4 = WCSCTable["P4"];
				row4.Status = RuleStatus.Error;
				row4.Value = rsols[3].Stipulations + " ?";
				TableRow row6 = WCSCTable["P6"];
				row6.Status = RuleStatus.Error;
				row6.Value = rsols[5].Stipulations + " ?";
			}
			// True only when no check above added a message; the table is kept in either case.
			return ErrMsg == string.Empty;
		}

		protected string M(EM alias)
		{
			// Falls back to "?" when there is no string manager or the text lookup gives null.
			return Cfg.XSM?[alias] ?? "?";
		}

		/// <summary>
		/// The group and count details come from the rounds, but Type is replaced by the
		/// ProblemsType result, which also refreshes ErrMsg and WCSCTable.
		/// </summary>
		protected ProblemsDescription ProblemsValidation()
		{
			ProblemsDescription pr = Tourney.Rounds.ValidateProblems;
			pr.Type = ProblemsType();
			return pr;
		}
	}
}
