using System;
using System.Net.Mail;
using System.Reflection;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using System.ComponentModel;
using System.Runtime.InteropServices;
using IXVIRO.Models.Lib;
using IXVIRO.Models.ConfigData.Norms;
using IXVIRO.Models.ConfigData.Print;
using IXVIRO.Models.Stats.Tasks;
using IXVIRO.Common.Problems;
using IXVIRO.Models;
using IXVIRO.Models.DB.Tournaments;
using IXVIRO.Models.DB.Locations;
using IXVIRO.Models.DB.SolverResultNS;
using IXVIRO.Models.DB.Solvers;
using IXVIRO.Models.DB.Titles.ManNorms;
using IXVIRO.Services.Mail;
using IXVIRO.Services.DB.Locations;
using IXVIRO.Services.DB.CoefficientGrid;
using IXVIRO.Services.DB.Solvers;
using IXVIRO.Services.DB.Ratings;
using IXVIRO.Services.RatingCalculations;
using IXVIRO.Services.DB.Rounds;
using IXVIRO.Services.DB.Teams;
using IXVIRO.Services.DB.Tournaments;
using IXVIRO.Services.DB.Norms;
using IXVIRO.Services.DB.Countries;
using IXVIRO.Services.DB.Organizers;
using IXVIRO.Services.DB.LocalTournaments;
using IXVIRO.Services.DB.Recognitions;
using IXVIRO.Services.DB.SolverResultHistories;
using IXVIRO.Models.Diff.Ratings;
using IXVIRO.Models.RatingEngines.Items;
using IXVIRO.Models.RatingEngines.Norms;
using IXVIRO.Models.Calcs.Results;
using IXVIRO.Models.Calcs;
using IXVIRO.PrintersPrintDocuments.Documents;
using IXVIRO.Services.DiffFile;
using IXVIRO.Models.Data;
using IXVIRO.Models.QualifyingTrees;
using IXVIRO.Models.Reports.Commands;
using IXVIRO.Models.DB.Directors;
using IXVIRO.Services.DB.Directors;
using IXVIRO.Models.DB.ZalterelCombo;
using IXVIRO.Models.Enums;
using IXVIRO.Models.Responses;
using IXVIRO.Pdf;
using IXVIRO.PrintDocuments.PV;
using IXVIRO.Models.DB.Countries;
using IXVIRO.Services.DB.Leagues;
using IXVIRO.Models.DB.Leagues.LeagueNS;
using IXVIRO.Models.Reports.Norms;
using IXVIRO.Models.DB.Leagues.NormsNS;
using IXVIRO.Services.DB.LeagueDetails;
using IXVIRO.Models.DB.Leagues.LeagueDetailsNS;
using IXVIRO.Models.Setting.Filters;
using IXVIRO.Models.ExcelExport.Results;
using IXVIRO.Models.DB.Ratings;
using IXVIRO.Models.Reports.Leagues;
using IXVIRO.Models.Setting.Oblast;
using IXVIRO.Models.DB.Rounds;
using MMProblem;
using MMUtil.Translation;
using IXVIRO.Models.Rules;
using IXVIRO.Models.Rating2020;
using System.Drawing.Drawing2D;
using System.Reflection.Emit;
using IXVIRO.Common.Rules;

namespace IXVIRO.Common
{
    public class XTournament : Tournament, ICloneable
    {
        private Dictionary<string, TaskNode> TaskMap;

        public bool ShowTasks(WCfg cfg, out string message)
        {
            message = string.Empty;
            if(Status == ETournamentStatus.MASTER)
            {
                message = "[EX-D70BA214] If tournament is on the master this method should not be invoked.";
                return false;
            }

            if(cfg.Level < 1)
            {
                message = "[EX-942193E3] Only users with at least WRITE permission can access this option.!";
                return false;
            }

            if(cfg.IsMaster && !cfg.ShowTranslation)
            {
                message = "[EX-6AD379D6] This method cannot be invoked on the MASTER.";
                return false;
            }

            return true;
        }

        public TaskNode CreateTasks(WCfg cfg)
        {
            string message;
            if(!ShowTasks(cfg, out message))
            {
                throw new InvalidProgramException(message);
            }

            TaskMap = new Dictionary<string, TaskNode>();
            int counter = 1;
            TaskNode root = new TaskNode()
            {
                Name = cfg[EM._739_Tournament_Tasks],
                CheckedByTool = true,
                Description = cfg[EM._740_Tournament_Tasks_Desc],
                ID = counter++,
                ImageKey = "CHECKLIST"
            };

            CreateBeforeTournamentTasks(ref counter, cfg, root);
            CreateAfterTournamentTasks(ref counter, cfg, root);

            TaskMap = null;
            return root;
        }

        private void CreateBeforeTournamentTasks(ref int counter, WCfg cfg, TaskNode root)
        {
            TaskNode beforeTournament = new TaskNode()
            {
                CheckedByTool = true,
                Description = cfg[EM._808_BeforeTournament_TasksDesc],
                ID = counter++,
                ImageKey = "CHECKLIST",
                Name = new String('-', 20) + cfg[EM._796_BeforeTournament_Tasks]
            };

            root.Add(beforeTournament);
            TaskMap.Add("tnbt", beforeTournament);

            if(!TaskFlags.HasFlag(ETaskFlags.DONT_SEND_RESULT_REQUEST))
            {
                TaskNode sendingResultReqEmail = new TaskNode()
                {
                    Name = cfg[EM._743_SendResultRequest],
                    Description = cfg[EM._744_SendResultRequest_Desc].Replace("$(Email)", "results@tournaments.example"),
                    ID = counter++,
                    ImageKey = "INFO",
                    TaskType = ETaskType.INFO
                };

                sendingResultReqEmail.SetStatus(TaskFlags.HasFlag(ETaskFlags.RESULT_REQUEST_SENT) ? ETaskStatus.CHECKED : ETaskStatus.UNCHECKED);
                beforeTournament.Add(sendingResultReqEmail);
            }

            bool willEnterProblems;
            CreateProblemsTasks(ref counter, cfg, beforeTournament, out willEnterProblems);

            if(MultipleLocations)
            {
                TaskNode exportLocalTourneys = new TaskNode()
                {
                    Name = new string('-', 5) + cfg[EM._759_ExportLocalTourneys],
                    Description = cfg[EM._760_ExportLocalTourneys_Desc],
                    ID = counter++,
                    ImageKey = "EXPORT"
                };

                beforeTournament.Add(exportLocalTourneys);

                IDirectorService ds = cfg.DSM.Get<IDirectorService>();
                foreach(var lt in LocalTournaments.Items)
                {
                    Location loc = cfg.Locations[lt.LocationID];
                    Director dir = ds.Get(lt.ControllerID);

                    TaskNode export = new TaskNode()
                    {
                        Description = cfg[EM._761_ExportLocalTourneyDir].Replace("$(Email)", dir.Email),
                        ID = counter++,
                        ImageKey = loc.CountryID,
                        Name = loc.Name + " [" + dir.Name + "]",
                        Tag = lt.LocationID,
                        TaskType = ETaskType.SENDING_LOCAL_REQ
                    };

                    export.SetStatus(lt.Flags.HasFlag(ELTFlags.FILE_AND_PIN_CODE_SENT) ? ETaskStatus.CHECKED : ETaskStatus.UNCHECKED);
                    exportLocalTourneys.Add(export);
                    TaskMap.Add("lt-d-" + lt.LocationID, export);
                }

                cfg.DSM.Release<IDirectorService>();

                TaskNode clrRes = new TaskNode()
                {
                    Name = cfg[EM._762_CorrectLocalResult],
                    Description = cfg[EM._763_CorrectLocalResult_Desc],
                    ID = counter++,
                    ImageKey = "PERSON",
                    TaskType = ETaskType.RECEIVING_LOCAL_RESULT
                };

                clrRes.SetStatus(TaskFlags.HasFlag(ETaskFlags.MERGING_LOCAL_RESULT_SENT) ? ETaskStatus.CHECKED : ETaskStatus.UNCHECKED);
                clrRes.DependsOn(exportLocalTourneys);
                TaskMap.Add("clrres", clrRes);
                beforeTournament.Add(clrRes);
            }
        }

        private void CreateAfterTournamentTasks(ref int counter, WCfg cfg, TaskNode root)
        {
            TaskNode afterTournament = new TaskNode()
            {
                CheckedByTool = true,
                Description = cfg[EM._809_AfterTournament_TasksDesc],
                ID = counter++,
                ImageKey = "CHECKLIST",
                Name = new String('-', 20) + cfg[EM._797_AfterTournament_Tasks]
            };

            afterTournament.DependsOn(TaskMap["tnbt"]);

            root.Add(afterTournament);
            CreateResultsTasks(ref counter, cfg, afterTournament);

            TaskNode exportResults = new TaskNode()
            {
                Name = cfg[EM._745_ExportResults],
                Description = cfg[EM._746_ExportResults_Desc],
                ID = counter++,
                ImageKey = "EXPORT"
            };

            exportResults.SetStatus(TaskFlags.HasFlag(ETaskFlags.RESULTS_SENT) ? ETaskStatus.CHECKED : ETaskStatus.UNCHECKED);
            exportResults.DependsOn(TaskMap["final"]);
            afterTournament.Add(exportResults);

            if(TaskFlags.HasFlag(ETaskFlags.PROBLEMS_SELECTED))
            {
                TaskNode tfemail = new TaskNode()
                {
                    Description = cfg[EM._819_ThanksAndFeedbackReqEmail],
                    ID = counter++,
                    ImageKey = "SETTINGS",
                    Name = cfg[EM._818_ThanksAndFeedbackReqEmail],
                    TaskType = ETaskType.TNF_REQ_EMAIL
                };
                afterTournament.Add(tfemail);
            }
        }

        private ETaskStatus ProblemStatus2TaskStatus(EProblemsStatus ps)
        {
            switch(ps)
            {
                case EProblemsStatus.ENTERED_CORRECT:
                    return ETaskStatus.CHECKED;

                case EProblemsStatus.NOT_ENTERED:
                    return ETaskStatus.UNCHECKED;

                default:
                    return ETaskStatus.WRONG;
            }
        }

        private void CreateProblemsTasks(ref int counter, WCfg cfg, TaskNode root, out bool willEnterProblems)
        {
            TaskNode enterProblems = new TaskNode()
            {
                CheckedByTool = true,
                Description = "Problems tasks.",
                ID = counter++,
                Name = cfg[EM._108_ProblemSelection],
                ImageKey = "STPDB"
            };

            root.Add(enterProblems);

            willEnterProblems = TaskFlags.HasFlag(ETaskFlags.PROBLEMS_SELECTED);
            TaskNode ep;
            TaskNode propRules;
            if(willEnterProblems)
            {
                ep = new TaskNode()
                {
                    Name = cfg[EM._747_EnterProblemsLocally],
                    Description = cfg[EM._748_EnterProblemsLocally_Desc],
                    ID = counter++,
                    ImageKey = "STPDB",
                    CheckedByTool = true
                };

                EProblemsStatus ps = TournamentUtil.StatusOfProblemsAndSolutions(ProblemsEntered, SolutionsEntered);

                if(ProblemsSelectedBy != DirectorID)
                {
                    Director ed = cfg.DSM.Get<IDirectorService>().Get(ProblemsSelectedBy);
                    cfg.DSM.Release<IDirectorService>();

                    if(TaskFlags.HasFlag(ETaskFlags.PROBLEMS_SENT))
                    {
                        TaskNode sendReq = new TaskNode()
                        {
                            Name = cfg[EM._749_SendProblemRequest],
                            Description = cfg[EM._750_SendProblemRequest_Desc].Replace("$(Email)", ed.Email),
                            ID = counter++,
                            ImageKey = "EXPORT",
                            TaskType = ETaskType.PROBLEMS_REQUEST
                        };

                        sendReq.SetStatus(TaskFlags.HasFlag(ETaskFlags.PROBLEMS_REQUEST_SENT) ? ETaskStatus.CHECKED : ETaskStatus.UNCHECKED);
                        ep.Add(sendReq);

                        TaskNode recProblems = new TaskNode()
                        {
                            Name = cfg[EM._751_RecieveProblems],
                            Description = cfg[EM._752_RecieveProblems_Desc],
                            ID = counter++,
                            ImageKey = "IMPORT",
                            TaskType = ETaskType.RECEIVING_PROBLEMS,
                            CheckedByTool = true
                        };

                        recProblems.SetStatus(ProblemStatus2TaskStatus(ps));
                        recProblems.DependsOn(sendReq);
                        ep.Add(recProblems);
                    }
                    else
                    {
                        TaskNode sendReq = new TaskNode()
                        {
                            Name = cfg[EM._753_SendProblemRequest].Replace("$(ProblemsSelector)", ed.Name),
                            Description = cfg[EM._754_SendProblemRequest_Desc],
                            ID = counter++,
                            ImageKey = "PERSON",
                            TaskType = ETaskType.PROBLEMS_REQUEST_LOCALLY
                        };

                        sendReq.SetStatus(TaskFlags.HasFlag(ETaskFlags.PROBLEMS_REQUEST_SENT_LOCALLY) ? ETaskStatus.CHECKED : ETaskStatus.UNCHECKED);
                        ep.Add(sendReq);

                        TaskNode recProblems = new TaskNode()
                        {
                            Name = cfg[EM._747_EnterProblemsLocally],
                            ID = counter++,
                            Description = cfg[EM._748_EnterProblemsLocally_Desc],
                            ImageKey = "STPDB",
                            CheckedByTool = true
                        };

                        recProblems.SetStatus(ProblemStatus2TaskStatus(ps));
                        recProblems.DependsOn(sendReq);
                        ep.Add(recProblems);
                    }
                }
                else
                {
                    ep.SetStatus(ProblemStatus2TaskStatus(ps));
                }

                propRules = new TaskNode()
                {
                    Name = cfg[EM._755_ReviewProblemRules],
                    Description = cfg[EM._756_ReviewProblemRules_Desc],
                    ID = counter++,
                    ImageKey = "RULES",
                    CheckedByTool = true,
                    TaskType = ETaskType.CHECK_PROBLEMS_AGAINST_RULES
                };

                bool checkNow = ProblemsEntered == EProblemsEntered.ENTERED_RIGHT_NOW;
                bool passedCheck = checkNow && ProblemReportItemList.Create(cfg, this).OK;

                propRules.SetStatus(passedCheck ? ETaskStatus.CHECKED : ETaskStatus.UNCHECKED);
            }
            else
            {
                ep = new TaskNode()
                {
                    Name = cfg[EM._757_SelectProblemsIndependently],
                    Description = cfg[EM._758_SelectProblemsIndependently_Desc],
                    ID = counter++,
                    ImageKey = "STPDB",
                    TaskType = ETaskType.SELECTING_PROBLEMS_INDEPENDENTLY
                };

                propRules = new TaskNode()
                {
                    Name = cfg[EM._755_ReviewProblemRules],
                    Description = cfg[EM._755_ReviewProblemRules],
                    ID = counter++,
                    ImageKey = "RULES",
                    TaskType = ETaskType.CHECK_PROBLEMS_AGAINST_RULES
                };
            }

            enterProblems.Add(ep);
            propRules.DependsOn(ep);
            enterProblems.Add(propRules);

            TaskNode tpn = new TaskNode()
            {
                Description = cfg[EM._811_DefinePublishName],
                ID = counter++,
                ImageKey = "EDIT",
                Name = cfg[EM._799_DefinePublishName],
                TaskType = ETaskType.DEFINE_PUBINFO_NAME
            };

            tpn.SetStatus(TaskFlags.HasFlag(ETaskFlags.PROBLEMS_ARE_ACCEPTED) ? ETaskStatus.CHECKED : ETaskStatus.UNCHECKED);
            tpn.DependsOn(ep);

            enterProblems.Add(tpn);

            TaskNode typs = new TaskNode()
            {
                Description = cfg[EM._812_DefinePublishType],
                ID = counter++,
                ImageKey = "EDIT",
                Name = cfg[EM._800_DefinePublishType],
                TaskType = ETaskType.DEFINE_PUBINFO_TYPE
            };

            typs.SetStatus(TaskFlags.HasFlag(ETaskFlags.PROBLEM_STYLE_SELECTED) ? ETaskStatus.CHECKED : ETaskStatus.UNCHECKED);
            typs.DependsOn(ep);

            enterProblems.Add(typs);
            

            TaskNode setPuStyle = new TaskNode()
            {
                Description = cfg[EM._817_SetPubInfoStyle],
                ID = counter++,
                ImageKey = "SETTINGS",
                Name = cfg[EM._816_SetPubInfoStyle],
                TaskType = ETaskType.SET_PUBINFO_PROPERTIES
            };

            setPuStyle.DependsOn(tpn);
            setPuStyle.DependsOn(typs);

            enterProblems.Add(setPuStyle);
        }

        private void CreateResultsTasks(ref int counter, WCfg cfg, TaskNode root)
        {
            TaskNode recLocalTRes;
            if(MultipleLocations)
            {
                TaskNode checkLoc = new TaskNode()
                {
                    Name = new string('-', 5) + cfg[EM._764_CheckLocalTournamentsResult],
                    Description = cfg[EM._765_CheckLocalTournamentsResult_Desc],
                    ID = counter++,
                    ImageKey = "IMPORT",
                };
                checkLoc.DependsOn(TaskMap["clrres"]);
                root.Add(checkLoc);

                var ds = cfg.DSM.Get<IDirectorService>();
                foreach(var lt in LocalTournaments.Items)
                {
                    var loc = cfg.Locations[lt.LocationID];
                    var d = ds.Get(lt.ControllerID);

                    TaskNode impLocResFile = new TaskNode()
                    {
                        CheckedByTool = true,
                        Description = cfg[EM._766_CheckLocalTournamentsResult_Desc].Replace("$(Email)", d.Email),
                        ID = counter++,
                        ImageKey = loc.CountryID,
                        Name = loc.Name + " [" + d.Name + "]",
                        Tag = lt.LocationID,
                        TaskType = ETaskType.RECEIVED_LOCAL_RESULT
                    };

                    impLocResFile.SetStatus(lt.Flags.HasFlag(ELTFlags.LOCAL_RESULT_RECEIVED) ? ETaskStatus.CHECKED : ETaskStatus.UNCHECKED);
                    impLocResFile.DependsOn(TaskMap["lt-d-" + lt.LocationID]);

                    checkLoc.Add(impLocResFile);
                    TaskMap.Add("lt-b-" + lt.LocationID, impLocResFile);
                }

                TaskNode setLocalResultsTasks = new TaskNode()
                {
                    Name = new string('-', 5) + cfg[EM._798_SetLocalResultsBeforeMerging],
                    Description = cfg[EM._810_SetLocalResultsBeforeMerging_Desc],
                    ID = counter++,
                    ImageKey = "EDIT",
                };
                setLocalResultsTasks.DependsOn(checkLoc);
                root.Add(setLocalResultsTasks);

                foreach(var lt in LocalTournaments.Items)
                {
                    Location loc = cfg.Locations[lt.LocationID];
                    Director d = ds.Get(lt.ControllerID);

                    TaskNode cacl = new TaskNode()
                    {
                        Name = loc.Name + " [" + d.Name + "]",
                        Description = cfg[EM._815_SetLocalResultsBeforeMerging_Desc],
                        ID = counter++,
                        ImageKey = loc.CountryID,
                        Tag = lt.LocationID,
                        TaskType = ETaskType.CLEAN_AND_CALCULATE_LOCAL_RESULT
                    };

                    cacl.SetStatus(lt.Flags.HasFlag(ELTFlags.LOCAL_RESULT_CORRECTED) ? ETaskStatus.CHECKED : ETaskStatus.UNCHECKED);
                    
                    cacl.DependsOn(TaskMap["lt-b-" + lt.LocationID]);
                    setLocalResultsTasks.Add(cacl);
                }

                cfg.DSM.Release<IDirectorService>();

                TaskNode mergeResults = new TaskNode()
                {
                    Name = cfg[EM._767_MergeLocalTournamentsResult],
                    Description = cfg[EM._768_MergeLocalTournamentsResult_Desc],
                    ID = counter++,
                    ImageKey = "EDIT"
                };

                mergeResults.DependsOn(setLocalResultsTasks);
                mergeResults.SetStatus(ResultsMerged ? ETaskStatus.CHECKED : ETaskStatus.UNCHECKED);
                recLocalTRes = mergeResults;
            }
            else
            {
                if(Helpers.Count > 0)
                {
                    TaskNode sendResReq = new TaskNode()
                    {
                        Name = cfg[EM._769_SendResultRequest],
                        CheckedByTool = true,
                        Description = cfg[EM._770_SendResultRequest_Desc],
                        ID = counter++,
                        ImageKey = "EXPORT"
                    };

                    root.Add(sendResReq);

                    TaskNode sendResReqHelper = new TaskNode()
                    {
                        Name = cfg[EM._771_SendResultRequestHelper],
                        CheckedByTool = true,
                        Description = cfg[EM._772_SendResultRequestHelper_Desc],
                        ID = counter++,
                        ImageKey = "EXPORT",
                        TaskType = ETaskType.SENDING_HELPER_REQUEST
                    };

                    sendResReqHelper.SetStatus(TaskFlags.HasFlag(ETaskFlags.HELPER_REQUEST_SENT) ? ETaskStatus.CHECKED : ETaskStatus.UNCHECKED);
                    sendResReq.Add(sendResReqHelper);

                    IDirectorService ds = cfg.DSM.Get<IDirectorService>();
                    foreach(MHelper h in Helpers.Items)
                    {
                        Director d = ds.Get(h.ID);
                        TaskNode helperRequest = new TaskNode()
                        {
                            Description = cfg[EM._774_SendRequestToHelper].Replace("$(DirName)", d.Name).Replace("$(Email)", d.Email),
                            ID = counter++,
                            ImageKey = "PERSON",
                            Name = cfg[EM._773_SendRequestToHelper].Replace("$(DirName)", d.Name),
                            Tag = h,
                            TaskType = ETaskType.SENDING_DIRECTOR_REQ
                        };

                        helperRequest.SetStatus(h.ChecklistFlags.HasFlag(EHelperFlags.REQUEST_SENT) ? ETaskStatus.CHECKED : ETaskStatus.UNCHECKED);
                        helperRequest.DependsOn(sendResReqHelper);
                        sendResReq.Add(helperRequest);
                    }

                    TaskNode recResHelper = new TaskNode()
                    {
                        Name = cfg[EM._775_RecieveResultFromHepers],
                        CheckedByTool = true,
                        Description = cfg[EM._776_RecieveResultFromHepers_Desc],
                        ID = counter++,
                        ImageKey = "IMPORT"
                    };

                    recResHelper.DependsOn(sendResReq);
                    root.Add(recResHelper);

                    foreach(MHelper h in Helpers.Items)
                    {
                        Director d = ds.Get(h.ID);
                        TaskNode rr = new TaskNode()
                        {
                            CheckedByTool = true,
                            Description = cfg[EM._778_RecieveResultFromHepers_Desc].Replace("$(Name)", d.Name).Replace("$(Email)", d.Email),
                            ID = counter++,
                            ImageKey = "IMPORT",
                            Name = cfg[EM._777_RecieveResultFromHepers].Replace("$(Name)", d.Name),
                        };

                        rr.SetStatus(h.ChecklistFlags.HasFlag(EHelperFlags.RESULT_RECIEVED) ? ETaskStatus.CHECKED : ETaskStatus.UNCHECKED);
                        recResHelper.Add(rr);
                    }

                    cfg.DSM.Release<IDirectorService>();

                    recLocalTRes = new TaskNode()
                    {
                        CheckedByTool = true,
                        Description = cfg[EM._780_ReceiveLocalResult],
                        ID = counter++,
                        ImageKey = "PERSON",
                        Name = cfg[EM._779_ReceiveLocalResult_Desc],
                    };

                    recLocalTRes.DependsOn(recResHelper);
                }
                else
                {
                    recLocalTRes = new TaskNode()
                    {
                        CheckedByTool = true,
                        Description = cfg[EM._782_EnterResult_Desc],
                        ID = counter++,
                        ImageKey = "PERSON",
                        Name = cfg[EM._781_EnterResult]
                    };
                }

                recLocalTRes.SetStatus(ResultsEntered ? ETaskStatus.CHECKED : ((IndividualResults.Items.Count == 0) ? ETaskStatus.UNCHECKED : ETaskStatus.WRONG));
            }

            root.Add(recLocalTRes);

            TaskNode calcRat = new TaskNode()
            {
                Name = cfg[EM._783_TakesPeriodPossibleResultEdit],
                Description = cfg[EM._784_TakesPeriodPossibleResultEdit_Desc],
                ID = counter++,
                ImageKey = "PRINT",
                TaskType = ETaskType.CALCULATE_RATING
            };

            calcRat.SetStatus(TaskFlags.HasFlag(ETaskFlags.RATING_CALCULATED) ? ETaskStatus.CHECKED : ETaskStatus.WRONG);
            calcRat.DependsOn(recLocalTRes);
            root.Add(calcRat);

            TaskNode setResMan = new TaskNode()
            {
                Name = cfg[EM._785_AdditionalResultEdit],
                Description = cfg[EM._786_AdditionalResultEdit_Desc],
                ID = counter++,
                ImageKey = "EDIT",
                TaskType = ETaskType.EDIT_RESULT
            };

            setResMan.SetStatus(TaskFlags.HasFlag(ETaskFlags.RESULT_EDITED) ? ETaskStatus.CHECKED : ETaskStatus.UNCHECKED);
            setResMan.DependsOn(calcRat);
            root.Add(setResMan);

            TaskNode cresmsg = new TaskNode()
            {
                Name = cfg[EM._787_SendCorrectedResult],
                Description = cfg[EM._788_SendCorrectedResult_Desc],
                ID = counter++,
                ImageKey = "EDIT",
                CheckedByTool = true
            };
            cresmsg.SetStatus(FinalResults ? ETaskStatus.CHECKED : ETaskStatus.UNCHECKED);
            cresmsg.DependsOn(setResMan);

            TaskMap.Add("final", cresmsg);
            root.Add(cresmsg);
        }

        #region Constructor

        public XTournament()
            : base()
        {
            Updated = false;
        }

        public XTournament(Tournament mt)
            : base(mt)
        {
        }

        #endregion Constructor

        public ZalterelComboItemList GetComboReportItems(WCfg cfg)
        {
            ZalterelComboItemList list = new ZalterelComboItemList(b =>
            {
                b.Add(EReportType.FinalResults);
            });

            if(TeamCompetition)
            {
                list.Add(EReportType.TeamResults);
            }

            if(!TrackTotalsOnly)
            {
                list.Add(EReportType.PointsTable);
            }

            if(IsRated())
            {
                list.Add(EReportType.RatingList);
            }

            return list;
        }

        public int GetNumberOfDifferentTeamCountries(WCfg cfg, out string winners)
        {
            winners = string.Empty;
            if(TeamCompetition == false)
                return 0;

            int teamCount = (from tc in Teams.Items.ConvertAll(x => x.Country)
                             select tc).Distinct().Count();

            if(FinalResults)
            {
                var res = TeamResultList.Create(cfg, this, int.MinValue);
                winners = string.Join("/", res.Items.Where(x => x.Rank == 1).ToList().ConvertAll(x => x.TeamPoints.Name));
            }

            return teamCount;
        }

        public int GetNumberOfFullyRatedSolvers(out int differentCountries, out string winners)
        {
            winners = string.Empty;
            var solvers = IndividualResults.Items.Where(x => !x.Unofficial && x.SR.Type == ERatingType.FullyRated).ToList();
            if(FinalResults)
            {
                winners = GetWinners(solvers);
            }
            int fr = solvers.Count;
            differentCountries = (from s in solvers
                                  select s.S.Country).Distinct().Count();
            return fr;
        }

        public int GetNumberOfQualifiedJuniors(out int differentCountries, out string winners)
        {
            winners = string.Empty;
            var solvers = IndividualResults.Items.Where(x => !x.Unofficial && x.S.IsJunior(StartDate)
                                                && ((x.SR.Type == ERatingType.FullyRated) || (x.SR.Type == ERatingType.FlyingStart))).ToList();
            if(FinalResults)
            {
                winners = GetWinners(solvers);
            }
            int fr = solvers.Count;
            differentCountries = (from s in solvers
                                  select s.S.Country).Distinct().Count();
            return fr;
        }

        public int GetNumberOfQualifiedSeniors(out int differentCountries, out string winners)
        {
            winners = string.Empty;
            var solvers = IndividualResults.Items.Where(x => !x.Unofficial && x.S.IsSenior(StartDate)
                                                && ((x.SR.Type == ERatingType.FullyRated) || (x.SR.Type == ERatingType.FlyingStart))).ToList();
            if(FinalResults)
            {
                winners = GetWinners(solvers);
            }
            int fr = solvers.Count;
            differentCountries = (from s in solvers
                                  select s.S.Country).Distinct().Count();
            return fr;
        }

        public int GetNumberOfQualifiedWomen(out int differentCountries, out string winners)
        {
            winners = string.Empty;
            var solvers = IndividualResults.Items.Where(x => !x.Unofficial && x.S.Gender == EGender.Female
                                                && ((x.SR.Type == ERatingType.FullyRated) || (x.SR.Type == ERatingType.FlyingStart))).ToList();
            if(FinalResults)
            {
                winners = GetWinners(solvers);
            }
            int fr = solvers.Count;
            differentCountries = (from s in solvers
                                  select s.S.Country).Distinct().Count();
            return fr;
        }

        private string GetWinners(List<SolverResult> solvers)
        {
            if(solvers.Count == 0)
            {
                return string.Empty;
            }

            float maxPoints = solvers.Max(x => x.Points);
            int minTime = solvers.Where(x => x.Points == maxPoints).Min(x => x.Time);

            return string.Join("/", solvers.Where(x => x.Points == maxPoints && x.Time == minTime).ToList().ConvertAll(x => x.S.Name));
        }

        #region ICloneable

        public override object Clone()
        {
            return new XTournament((Tournament)this);
        }

        #endregion ICloneable

        #region properties

        public bool HideProblemsTabPage(WCfg cfg)
        {
            return !((cfg.Level > 0) && IsMain) || (cfg.Settings.HideProblems && (DateTime.Today <= EndDate));
        }

        public bool HidePrintDiagramsAndSolutions(WCfg cfg)
        {
            return (ProblemsEntered == EProblemsEntered.NotEntered) || (cfg.Settings.HideProblems && (DateTime.Today <= EndDate));
        }

        public string CultureInfo(WCfg cfg)
        {
            return cfg.Cultures[CultureInfoID].Name;
        }

        public string Tag(WCfg cfg)
        {
            return cfg.Tags[TagID].Name;
        }

        public string TitleLocationFromSetting(WCfg cfg)
        {
            Location loc = cfg.Locations[LocationID];
            string str = loc.Name;

            // if ShowOriginalTitles is on and loc.OriginalName contains some data
            if(cfg.Settings.ShowOriginalTitles && !string.IsNullOrWhiteSpace(loc.OriginalName))
            {
                if(!cfg.Settings.DoNotShowCyrillicNames || !MDU.ContainsNonLatinChars(loc.OriginalName))
                {
                    str = loc.OriginalName;
                }
                else if(loc.CountryID == "SRB")
                {
                    //At that point, display cyrillic as latine.
                    str = MDU.SrbCyr2Lat(loc.OriginalName);
                }
            }

            // make caps if needed
            if(cfg.Settings.ShowNamesInAllCaps)
            {
                str = str.ToUpper();
            }

            return str;
        }

        public string Title(WCfg cfg)
        {
            return NameFromSetting(cfg) + " (" + LocationAndDate(cfg) + ")";
        }

        public string LocationAndDate(WCfg cfg)
        {
            string str = string.Empty;
            Location loc = cfg.Locations[LocationID];
            if(loc.CountryID != "???" && loc.CountryID != "---")
            {
                str = str + cfg.Countries[loc.CountryID].Name + ", " + TitleLocationFromSetting(cfg) + " ";
            }
            return str + DateStr;
        }

        public string LocationFromSetting(WCfg cfg, Location loc)
        {
            string str = loc.Name;
            if(cfg.Settings.ShowOriginalTitles && !string.IsNullOrWhiteSpace(loc.OriginalName))
            {
                if(!cfg.Settings.DoNotShowCyrillicNames || !MDU.ContainsNonLatinChars(loc.OriginalName))
                {
                    str = loc.OriginalName;
                }
            }
            if(cfg.Settings.ShowNamesInAllCaps)
            {
                str = str.ToUpper();
            }
            return str;
        }

        public string GetInfoString(WCfg cfg)
        {
            List<string> names = new List<string> { cfg[EM._14_Name], cfg[EM._13_Location], cfg[EM._5_Date], cfg[EM._656_Level], cfg[EM._28_AverageRating], cfg[EM._445_ResultsEntered],
                                 cfg[EM._297_Difficulty], "WSC-" + cfg[EM._3_Category], cfg[EM._15_Solvers], cfg[EM._161_Director], cfg[EM._245_Assistant], cfg[EM._4_Country],
                                 cfg[EM._110_Leagues], cfg[EM._196_Website], cfg[EM._134_Tag], cfg[EM._100_Rounds]};

            if(ProblemsSelectedBy != null)
            {
                names.Add(cfg[EM._436_ProblemSelector]);
            }

            if(TeamCompetition)
            {
                names.Add(cfg[EM._16_Teams]);
            }

            names.Add(cfg[EM._10_ID]);

            if(!IsLocal)
            {
                names.Add(cfg[EM._357_Data] + " - " + cfg[EM._237_Version]);
                names.Add(cfg[EM._356_IXVIRO] + " - " + cfg[EM._237_Version]);
                names.Add(cfg[EM._289_Server_Status]);
                names.Add(cfg[EM._360_Server_Username]);
                names.Add(cfg[EM._48_CultureInfo]);
            }

            string rootNameData = string.Empty;
            if(cfg.IsAdmin)
            {
                rootNameData = "Root Name";
                if(RootName == "$(Default)")
                {
                    rootNameData += " (default)";
                }
                names.Add(rootNameData);
            }

            int maxlen = (from nme in names select nme.Length).Max();
            string fmt = "{0," + maxlen.ToString() + "}: {1}\r\n";
            Location loc = cfg.Locations[LocationID];
            string locationInfo = LocationFromSetting(cfg, loc);
            if(MultipleLocations)
            {
                int countries = 0, number = 0;
                if(LocalTournaments != null)
                {
                    var locals = LocalTournaments.Items.Where(x => IndividualResults.Items.Count(y => y.Unofficial == false && y.LocationID == x.LocationID) > 0).ToList();
                    countries = (from lm in locals
                                 select LocalTournamentUtil.Location(cfg, lm).CountryID).Distinct().Count();
                    number = locals.Count;
                }
                locationInfo = cfg[EM._142_MultipleLocationsTitle] + " ( " + cfg[EM._265_Countries] + ": " + countries.ToString() + " / " + cfg[EM._210_LocalTournaments] + ": " + number.ToString() + " )";
            }

            string retVal = 
                String.Format(fmt, cfg[EM._5_Date], DateStr) +
                String.Format(fmt, cfg[EM._14_Name], NameFromSetting(cfg)) +
                String.Format(fmt, cfg[EM._4_Country], CalcTournamentCountry(cfg)) +
                String.Format(fmt, cfg[EM._13_Location], locationInfo);

            retVal +=
                String.Format(fmt, cfg[EM._100_Rounds], string.Format("{0} {1} / {2} {3}", Rounds.Items.Count, cfg[EM._107_Round], Rounds.NumberOfProblems, cfg[EM._589_ProblemsPerRound])) +
                String.Format(fmt, cfg[EM._28_AverageRating], IndividualResults.TopTenAverageRating.ToString("0.00")) +
                String.Format(fmt, cfg[EM._656_Level], IndividualResults.TopFiveAverageRating.ToString("0.00")) +
                String.Format(fmt, cfg[EM._15_Solvers], NumberOfOfficialSolvers);

            if(TeamCompetition)
            {
                retVal += String.Format(fmt, cfg[EM._16_Teams], Teams.Items.Count);
            }

            string coef = string.Format("{0} - {1}", Coefficient, WC.GetCoefficientDescription(cfg.XSM, Category));
            string leagues = cfg.DSM.Get<ITournamentService>().GetLeaguesStr(ID);
            cfg.DSM.Release<ITournamentService>();
            string wscCategory = (leagues == "WSC") && (WscCategory != -1) ? WscCategory.ToString() : "-";
            string resultsEntered = ResultsEntered ? (FinalResults ? cfg[EM._41_Yes] : cfg[EM._292_Not_final]) : "-";

            if(ProblemsSelectedBy == null)
            {
                ProblemsSelectedBy = DirectorID;
            }

            retVal +=
                String.Format(fmt, cfg[EM._193_Category], coef) +
                String.Format(fmt, cfg[EM._445_ResultsEntered], resultsEntered) +
                String.Format(fmt, cfg[EM._297_Difficulty], CalculateDifficulty()) +
                String.Format(fmt, cfg[EM._110_Leagues], leagues) +
                String.Format(fmt, "WSC-" + cfg[EM._3_Category], wscCategory) +
                String.Format(fmt, cfg[EM._161_Director], DirectorConfigName(cfg)) +
                string.Format(fmt, cfg[EM._436_ProblemSelector], ProblemsSelectedByConfigName(cfg)) + 
                String.Format(fmt, cfg[EM._245_Assistant], string.IsNullOrWhiteSpace(AssistantID) ? "-" : DirectorUtil.ConfigName(cfg, AssistantID));

            

            string tg = Tag(cfg);
            retVal +=
                String.Format(fmt, cfg[EM._196_Website], string.IsNullOrWhiteSpace(Website) ? "-" : Website) +
                String.Format(fmt, cfg[EM._134_Tag], string.IsNullOrWhiteSpace(tg) ? "-" : tg) +
                String.Format(fmt, cfg[EM._10_ID], ID);

            if(!IsLocal)
            {
                retVal +=
                    String.Format(fmt, cfg[EM._357_Data] + " - " + cfg[EM._237_Version], WU.FormatDataVersion(DataVersion)) +
                    String.Format(fmt, cfg[EM._356_IXVIRO] + " - " + cfg[EM._237_Version], IXVIROVersion.ShortVersion) +
                    String.Format(fmt, cfg[EM._289_Server_Status], Status.ToString());

                string username = "-";
                if(UserID != null)
                {
                    username = DirectorUtil.ConfigName(cfg, UserID);
                }
                retVal +=
                    String.Format(fmt, cfg[EM._360_Server_Username], username);

                IXVIRO.Models.ConfigData.Cultures.CultureInfo ci = cfg.Cultures[CultureInfoID];
                string lng = ci == null || ci.ID == 1 ? "-": WC.mCultureLanguageMap[ci.Abbreviation].ToString();
                retVal += String.Format(fmt, cfg[EM._48_CultureInfo], lng);
            }

            if(cfg.IsAdmin)
            {
                retVal += String.Format(fmt, rootNameData, RootFileName(cfg));
            }

            return retVal;
        }
        #endregion properties

        #region WSC

        public bool IsWSCTourney(WCfg cfg)
        {
            LeaguePointsReportDto report = cfg.DSM.Get<ILeagueDetailsService>().CreateTournamentReport(new CreateTournamentReportDto(b => b.UseLeagueCode("WSC")
                                                                                                                .UseTournamentId(ID)));
            cfg.DSM.Release<ILeagueDetailsService>();

            return report != null;
        }

        public bool WSCIntention(WCfg cfg)
        {
            var leagues = cfg.DSM.Get<ILeagueService>().GetLeaguesByTourneyId(ID, true, false);
            cfg.DSM.Release<ILeagueService>();

            return leagues.Items.Exists(x => x.LType.Code == "WSC");
        }

        #endregion WSC

        #region CalcTourneyCategory

        public void CalcTourneyCategory(WCfg cfg, bool virtualPerformance = false)
        {
            RulesEngineBase rules = RulesEngineBase.From(cfg, this);
            Category = rules.CalcTourneyCategory(virtualPerformance);
        }

        #endregion CalcTourneyCategory

        #region norms

        public bool MeetNormsCriteria(RulesEngineBase rules, bool virtualPerformance = false)
        {
            if(!MeetRatedTourneyCriteria(virtualPerformance))
                return false;

            if(MultipleLocations)
                return false;

            if((ProblemsType == EProblemsType.Offline) || Unrated)
                return false;

            if(!rules.MeetNormsCriteria())
                return false;

            return true;
        }
        #endregion norms

        #region Print

        public PrintSettings GetPrintSettings(WCfg cfg)
        {
            if(UseDefaultPrintSettings)
                return cfg.Settings.PrintSettings;
            return PrintSettings;
        }
        #endregion

        #region export static

        public static string GetRootFileName(WCfg cfg, DateTime endDate, string rootName, string country, int tagID, int locationID)
        {
            string rootFileName = String.Format("{0:yyyy-MM-dd}", endDate);
            if(rootName != "$(Default)")
            {
                rootFileName += "-" + rootName;
            }
            else
            {
                if((country != "???") && (country != "-"))
                {
                    rootFileName += "-" + country;
                    if(locationID != 1000)
                    {
                        string loc = cfg.Locations[locationID].Name;
                        if(loc != "at Home")
                        {
                            rootFileName += "-" + loc;
                        }
                    }
                }

                string tag = cfg.Tags[tagID].Name;
                if(!string.IsNullOrWhiteSpace(tag) && (tag != "-"))
                {
                    rootFileName += "-" + tag;
                }
            }
            return MDU.FixFileName(rootFileName, true);
        }

        public string RootFileName(WCfg cfg)
        {
            return GetRootFileName(cfg, EndDate, RootName, CalcTournamentCountry(cfg), TagID, LocationID);
        }
        #endregion export static

        public void ApplyParticipantFilter(WCfg cfg)
        {
            if(IndividualResults == null || IndividualResults.Items.Count == 0)
            {
                return;
            }

            foreach(SolverResult sr in IndividualResults.Items)
            {
                sr.Visible = true;
            }

            Filter f = cfg.Settings.TFilters[ID];
            if(f == null)
            {
                return;
            }

            foreach(SolverResult sr in IndividualResults.Items)
            {
                sr.Visible = true;
            }

            ISolverService ss = cfg.DSM.Get<ISolverService>();
            foreach(FilterBase fb in f.Items)
            {
                switch(fb.Type)
                {
                    case FilterType.Countries:
                        FCountries fc = (FCountries)fb;
                        foreach(SolverResult r in IndividualResults.Items)
                        {
                            string country = r.S.Country;
                            if(!fc.Countries.Contains(country))
                            {
                                r.Visible = false;
                            }
                        }
                        break;

                    case FilterType.Location:
                        FLocation fl = (FLocation)fb;
                        foreach(SolverResult r in IndividualResults.Items)
                        {
                            if(r.LocationID != fl.LocationID)
                            {
                                r.Visible = false;
                            }
                        }
                        break;
                        
                    case FilterType.SolverMatch:
                        FSolverMatch fsm = (FSolverMatch)fb;
                        List<String> ids = IndividualResults.Items.ConvertAll<String>(x => x.SolverID);
                        Solver3List list = ss.Get3(ids, true);
                        Filter tempFilter = new Filter()
                        {
                            ID = f.ID,
                            Items = new List<FilterBase>() { fsm }
                        };
                        ids = SolverUtil.ApplyFilters(list, tempFilter, null).ConvertAll<String>(x => x.ID);
                        foreach(SolverResult r in IndividualResults.Items)
                        {
                            if(!ids.Contains(r.SolverID))
                            {
                                r.Visible = false;
                            }
                        }
                        break;
                }
            }

            cfg.DSM.Release<ISolverService>();
        }

        #region ratings

        public RatingItemList CalculateRating(WCfg cfg, bool virtualPerformance = false)
        {
            CalcTourneyCategory(cfg, virtualPerformance);
            if(!IsRated(virtualPerformance))
            {
                if(virtualPerformance)
                {
                    CalcTourneyCategory(cfg, false);
                }
                return null;
            }

            RatingItemList list = cfg.DSM.Get<IRatingCalculationService>().CalculateRating(this, int.MaxValue, virtualPerformance, true);
            cfg.DSM.Release<IRatingCalculationService>();

            if(virtualPerformance)
            {
                CalcTourneyCategory(cfg, false);
            }

            return list;
        }

        public bool RatingListAvailable(WCfg cfg)
        {
            return RatingUtil.GetRatingList(cfg, StartDate) != null;
        }

        #endregion ratings

        public string NameFromSetting(WCfg cfg)
        {
            string str = Name;

            // if ShowOriginalTitles is on and this.OriginalName contains some data
            if(cfg.Settings.ShowOriginalTitles && !string.IsNullOrWhiteSpace(OriginalName))
            {
                if(!cfg.Settings.DoNotShowCyrillicNames || !MDU.ContainsNonLatinChars(OriginalName))
                    str = OriginalName;
            }

            // Make caps if needed
            if(cfg.Settings.ShowNamesInAllCaps)
            {
                str = str.ToUpper();
            }
            return str;
        }

        public string DirectorConfigName(WCfg cfg)
        {
            return DirectorUtil.ConfigName(cfg, DirectorID);
        }

        public string ProblemsSelectedByConfigName(WCfg cfg)
        {
            return DirectorUtil.ConfigName(cfg, ProblemsSelectedBy);
        }

        public List<string> Winners(WCfg cfg)
        {
            if(!ResultsEntered || (IndividualResults.Items.Count(x => !x.Unofficial) == 0))
            {
                return new List<string>();
            }

            float maxPoints = IndividualResults.Items.Where(x => !x.Unofficial).ToList().ConvertAll(x => x.Points).Max();
            int minTime = IndividualResults.Items.Where(x => !x.Unofficial && x.Points == maxPoints).ToList().ConvertAll(x => x.Time).Min();

            return IndividualResults.Items.Where(x=> !x.Unofficial && x.Points == maxPoints && x.Time == minTime).ToList().ConvertAll(x => WU.GetStrBySettings(cfg.Settings, x.S.Name, x.S.OName, x.S.Country == "SRB", true));
        }

        public void AddSolvers(WCfg cfg, List<String> newIDs, int locationID = -1) 
        {
            bool changes = false;
            RatingList ratingList = cfg.DSM.Get<IRatingService>().Get(RatingPeriodID);
            cfg.DSM.Release<IRatingService>();
            if(ratingList == null)
            {
                ratingList = RatingUtil.LatestRatingList(cfg);
            }

            if(locationID == -1)
            {
                locationID = LocationID;
            }

            ISolverService ss = cfg.DSM.Get<ISolverService>();
            foreach(String solverID in newIDs)
            {
                Solver3 s = ss.Get3(solverID);
                if(!s.Deceased && !IndividualResults.Items.Exists(x => x.SolverID == s.ID))
                {
                    SolverResult sr = RatingUtil.CreateSolverResult(cfg,
                                                                    ratingList,
                                                                    TrackTotalsOnly,
                                                                    solverID,
                                                                    Rounds,
                                                                    StartDate,
                                                                    locationID,
                                                                    Tag(cfg));
                    sr.S = ss.Get3(sr.SolverID);
                    sr.SR = ratingList[sr.SolverID];
                    IndividualResults.Items.Add(sr);
                    changes = true;
                }
            }
            cfg.DSM.Release<ISolverService>();

            if(changes)
            {
                UpdateAndRecalculate(cfg);
            }
        }

        private NormList GetNormsFromArchive(WCfg cfg)
        {
            NormList nl = new NormList();
            ManNormList mnl = cfg.DSM.Get<INormService>().Get(ID);
            cfg.DSM.Release<INormService>();
            ISolverService ss = cfg.DSM.Get<ISolverService>();
            foreach(ManNorm mn in mnl.Items)
            {
                Solver s = ss.Get(mn.ID);
                nl.Items.Add(new Norm()
                {
                    ID = mn.ID,
                    Name = SolverUtil.FormattedName(cfg.Settings, s),
                    Country = s.CountryHist[EndDate],
                    Title = mn.Norm,
                    Golden = mn.Golden
                });
            }
            cfg.DSM.Release<ISolverService>();
            return nl;
        }

        public NormList CalculateNorms(RulesEngineBase rules, WCfg cfg)
        {
            if(MultipleLocations || Home)
            {
                return null;
            }

            RatingPeriod rp = RatingPeriod.GetRatingPeriod(StartDate).NextPeriod;
            if(cfg.DB.ExecIntQuery("SELECT COUNT(*) FROM RatingList WHERE id=" + rp.ID.ToString()) == 1)
            {
                return GetNormsFromArchive(cfg);
            }
            else
            {
                if(!rules.MeetNormsCriteria())
                {
                    return null;
                }

                CalculateRating(cfg);
                RulesEngineBase rules1 = RulesEngineBase.From(cfg, this);
                return SolverResultUtil.CalculateNorms(cfg, IndividualResults, EndDate, IsWcscEcsc, rules1.MinNormQualifyingGroup);
            }
        }

        public int CurrentRound { get; set; }
        #region local results merging

        public bool Updated { get; set; }

        public void UpdateAndRecalculate(WCfg cfg)
        {
            Updated = true;
            IndividualResults.RankResults(Rounds);
            IndividualResults.CalculateRank2();
            SetInfoValues(cfg);
            CalculateRating(cfg);
        }
        #endregion local results merging

        #region mat+

#if !__MonoCS__

        public string MatPlusExport(WCfg cfg, bool isSerbianCyrillic)
        {
            string fileName = Path.Combine(cfg.OutboxDir, this.ID + ".xls");

            var beforeExcel = X2XBase.GetExcelProcesses();

            Microsoft.Office.Interop.Excel.Application xla = new 
                Microsoft.Office.Interop.Excel.Application();

            if(xla == null) return null;   

            Microsoft.Office.Interop.Excel.Workbook wb = xla.Workbooks.Add(Missing.Value);

            Microsoft.Office.Interop.Excel.Worksheet ws = (Microsoft.Office.Interop.Excel.Worksheet)wb.Worksheets[1];
            ws.Name = "Results";

            ws.Columns[1].ColumnWidth = 5;
            ws.Columns[2].ColumnWidth = 2.5;
            ws.Columns[3].ColumnWidth = 20;
            ws.Columns[4].ColumnWidth = 20;
            ws.Columns[5].ColumnWidth = 10;
        
            int row = 0;
            var solverService = cfg.DSM.Get<ISolverService>();

            foreach(var v in IndividualResults.Items)
            {
                var s = solverService.Get(v.SolverID);
                row++;

                int column = 1;

                var lc = cfg.Locations[v.LocationID];

                ws.Cells[row, column++] = lc.CountryID;
                ws.Cells[row, column++] = Name.Contains("Cat 3") ? 2 : (Name.Contains("Cat 2") ? 1 : 0) ;
                string first, last;
                Solver.ParseName(SolverUtil.GetRatingListName(s, StartDate), out first, out last);
                ws.Cells[row, column++] = first;
                ws.Cells[row, column++] = last;
                ws.Cells[row, column++] = (s as Solver).Birthdate.Value;
                ws.Cells[row, column++] = (s as Solver).Titles.GetTitleStr(DateTime.MaxValue, (s as Solver).Gender);
                ws.Cells[row, column++] = s.Gender == EGender.Male ? "0" : "1";

                foreach(var pr in v.RoundResults.Items)
                {
                    foreach(var rs in pr.Problems)
                    {
                        string str = !rs.Empty ? rs.Points.ToString("0.00") : "-";
                        ws.Cells[row, column++] = str;
                    }
                }

                if (Rounds.NumberOfProblems == 6)
                {
                    for (int i = 0; i < 6; i++)
                    {
                        ws.Cells[row, column++] = string.Empty;
                    }
                }

                ws.Cells[row, column++] = v.RoundResults.GetPoints(this.Rounds);
                ws.Cells[row, column++] = v.Total.Time;

                ws.Cells[row, column++] = s.CountryHist[StartDate];
                ws.Cells[row, column++] = v.RatingStr;
                ws.Cells[row, column++] = v.SolverID;
                ws.Cells[row, column++] = lc.Name;
            }

            cfg.DSM.Release<ISolverService>();

            wb.SaveAs(fileName, Microsoft.Office.Interop.Excel.XlFileFormat.xlWorkbookNormal, Missing.Value, Missing.Value, Missing.Value, Missing.Value,
                             Microsoft.Office.Interop.Excel.XlSaveAsAccessMode.xlExclusive, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value);
            wb.Close(true, Missing.Value, Missing.Value);

            xla.Quit();

            Marshal.ReleaseComObject(ws);  
            Marshal.ReleaseComObject(wb);  
            Marshal.ReleaseComObject(xla);  

            X2XBase.KillExcelProcesses(beforeExcel);

            return fileName;
            }
#endif
        #endregion mat+

        public void SetInfoValues(WCfg cfg)
        {
            CheckProblemsAndSolutions();
            ResultsEntered = (IndividualResults != null) 
                                && (IndividualResults.Items.Count > 0) 
                                && AllPointsEntered;
            Top10AverageRating = IndividualResults.TopTenAverageRating;
            Difficulty = CalculateDifficulty();
            CalcTourneyCategory(cfg);

            ILeagueDetailsService leagueDetailsService = cfg.DSM.Get<ILeagueDetailsService>();
            LeaguePointsReportDto report;
            try
            {
                report = leagueDetailsService.CreateTournamentReport(new CreateTournamentReportDto(b => b.UseLeagueCode("WSC")
                                                                                                                    .UseTournamentId(ID)
                                                                                                                    .UseIncludeNonFinal(true)));
            }
            catch
            {
                report = null;
            }

            WscCategory = report?.Info.Category ?? -1;

            cfg.DSM.Release<ILeagueDetailsService>();
        }

        public string CalcTournamentCountry(WCfg cfg)
        {
            Location loc = cfg.Locations[LocationID];
            string country = cfg.Countries[loc.CountryID].Symbol;
            if(country.StartsWith("?"))
            {
                country = "-";
            }
            if((TagCountry != "---") && (TagCountry != "???"))
            {
                country = TagCountry;
            }
            return country;
        }

        public static string CalcTournamentCountry(WCfg cfg, int locationID, string tagCountry)
        {
            Location loc = cfg.Locations[locationID];
            string country = cfg.Countries[loc.CountryID].Symbol;
            if(country.StartsWith("?"))
            {
                country = "-";
            }

            if((tagCountry != "---") && (tagCountry != "???"))
            {
                country = tagCountry;
            }
            return country;
        }
    }
}
