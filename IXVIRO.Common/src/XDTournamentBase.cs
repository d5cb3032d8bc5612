/*
 * A package that carries a tournament list and an EXDType giving the direction of transfer. Info
 * builds a label/value summary from the first tournament. For the CC2Helper and CC2Master types it
 * shows a short description. For Helper2CC and LC2CC it also compares each solver's result with
 * the stored tournament and sorts the solvers into added, modified and missing. UsageItem derives
 * the director role from Type. Every service taken from DSM with Get is released after its single
 * use. The binary layout is the version, the base header, the tournaments and then the Type name.
 */
using MMUtil;
using MMUtil.Translation;
using IXVIRO.Models.DB.Tournaments;
using System.IO;
using IXVIRO.Models.DB.Solvers;
using IXVIRO.Services.DB.Directors;
using IXVIRO.Services.DB.Locations;
using IXVIRO.Services.DB.Tournaments;
using System;
using System.Collections.Generic;
using IXVIRO.Models.Helpers.Telemetry;
using IXVIRO.Models.Enums;

namespace IXVIRO.Common
{
	public abstract class XDTournamentBase : XDBase, IBinarySerialization
	{
		#region [R] Constants (1)
		
		private const ushort kVer = 1;
		#endregion
		
		#region [R] Constructors & destructor (1)

		public XDTournamentBase(WCfg cfg)
			: base(cfg)
		{
			this.Tournaments = new TournamentList();
		}
		#endregion
		
		#region [R] Public properties (3)
		
		public TournamentList Tournaments { get; set; }
		
		public EXDType Type { get; set; }
		
		public override XDInfo Info
		{
			get
			{
				var uService = this._cfg.DSM.Get<IDirectorService>();

				// The UserID must resolve through the director service, because its Name is read
				// directly.
				var o = new XDInfo() { Timestamp = this.Timestamp, Type = this.Type, User = uService.Get(this.UserID).Name };
				this._cfg.DSM.Release<IDirectorService>();

				// Two labels start against a single value. Each branch method adds the value for
				// the second label before adding its pairs, so the counts match when
				// FormatLabelValueStrings checks them.
				var labels = new List<string>() { _cfg[EM.Source], _cfg[EM.User] };
				var values = new List<string>() { o.User };
				switch (Type)
				{
					case EXDType.CC2Helper:
					case EXDType.CC2Master:
						{
							AddLabelsAndValuesFromCC(labels, values);
						}
						break;
					case EXDType.Helper2CC:
					case EXDType.LC2CC:
						{
							AddLabelsAndValuesToCC(labels, values);
						}
						break;
					default:
						// Any other Type makes Info throw.
						throw new System.InvalidProgramException("[EX-72313D63] UNEXPECTED");
				}

				o.Info = FormatLabelValueStrings(labels, values);
				return o;
			}
		}
		
		public override UsageItem UsageItem
		{
			get
			{
				var o = base.UsageItem;

				// This assumes at least one tournament; with an empty list, Items[0] throws.
				var t = Tournaments.Items[0];
				o.Comment = t.ID;

				// Types outside these four leave Role as the base UsageItem set it.
				switch (Type)
				{
					case EXDType.CC2Helper:
						{
							o.Role = EDirectorRole.Helper;
						}
						break;
					case EXDType.CC2Master:
						{
							// A CC2Master package for a tournament with several locations is still
							// counted as Helper.
							if (t.MultipleLocations) o.Role = EDirectorRole.Helper; else o.Role = EDirectorRole.Master;
						}
						break;
					case EXDType.Helper2CC:
						{
							o.Role = EDirectorRole.LocalHelper;
						}
						break;
					case EXDType.LC2CC:
						{
							o.Role = EDirectorRole.LocalMaster;
						}
						break;
				}

				return o;
			}
		}
		#endregion
		
		#region [R] Private methods (3)

		private void AddLabelsAndValuesToCC(List<string> labels, List<string> values) // Helper, LC
		{
			// This is the value for the Source label that Info left unpaired.
			values.Add(_cfg[EM.ContainsDataFor]);

			var t = this.Tournaments.Items[0];
			labels.Add(_cfg[EM.Tournament]); values.Add(t.Name);

			if (Type == EXDType.LC2CC)
			{
				// Location 1168 is skipped. Any failure in the lookup is ignored, so the Location
				// line is simply left out.
				if (t.LocationID != 1168)
				{
					try
					{
						var lItem = this._cfg.DSM.Get<ILocationService>().Get(t.LocationID);
						this._cfg.DSM.Release<ILocationService>();

						labels.Add(_cfg[EM.Location]); values.Add(lItem.CountryID + "/" + lItem.Name);
					}
					catch { }
				}

				// The Director label is added before the lookup. If that lookup throws, Info fails
				// instead of dropping the line.
				if (t.DirectorID != "????")
				{
					labels.Add(_cfg[EM.Director]);

					var dItem = this._cfg.DSM.Get<IDirectorService>().Get(t.DirectorID);
					this._cfg.DSM.Release<IDirectorService>();

					values.Add(dItem.Name);
				}
			}
			labels.Add(_cfg[EM.Dates]); values.Add(string.Format("{0:dd.MM.yyyy}", t.StartDate));
			labels.Add(_cfg[EM.Solvers]); values.Add(t.IndividualResults.Items.Count.ToString());

			// The stored tournament is looked up by the first six characters of the ID. An ID
			// shorter than six characters throws.
			var tournEBkp = this._cfg.DSM.Get<ITournamentService>().Get(t.ID.Substring(0, 6));
			this._cfg.DSM.Release<ITournamentService>();

			var added = new List<string>();
			var modified = new List<string>();
			var missing = new List<string>();
			foreach (var solver in t.IndividualResults.Items)
			{
				var sId = solver.SolverID;
				// Each solver is placed by comparing it with its stored entry. If there is no
				// stored entry the solver goes to added, if it equals the stored entry it goes to
				// missing, and otherwise it goes to modified.
				var sbkp = tournEBkp.IndividualResults[sId];
				if (sbkp == null) // missing in backup
				{
					added.Add(sId);
				}
				else if (solver == sbkp) // equal
				{
					missing.Add(sId);
				}
				else // modified
				{
					modified.Add(sId);
				}
			}

			// The lists are sorted by solver ID with the default string comparer, not by the names
			// shown later.
			added.Sort();
			modified.Sort();
			missing.Sort();

			labels.Add(_cfg[EM.Added]); values.Add(GetNames(added));
			labels.Add(_cfg[EM.Modified]); values.Add(GetNames(modified));
			labels.Add(_cfg[EM.Missing]); values.Add(GetNames(missing));
		}

		/// <summary>
		/// Formats the count followed by the names joined with " | ". Two IDs give "2 (Name1 |
		/// Name2)" and an empty list gives "0". The cast throws unless this object is an
		/// XDSolversBase. Every ID must exist in Solvers, because Name is read directly.
		/// </summary>
		private string GetNames(List<string> ids)
		{
			var xdSolver = (XDSolversBase)this;

			string o = ids.Count.ToString();
			if (ids.Count > 0)
			{
				var newValues = new List<string>();
				foreach (var item in ids)
				{
					var solver = xdSolver.Solvers[item];
					newValues.Add(solver.Name);
				}

				o += " (" + string.Join(" | ", newValues) + ")";
			}

			return o;
		}

		private void AddLabelsAndValuesFromCC(List<string> labels, List<string> values) // CC
		{
			// This is the value for the Source label that Info left unpaired.
			values.Add(_cfg[EM.Tournament]);

			var t = this.Tournaments.Items[0];
			labels.Add(_cfg[EM.Tournament]); values.Add(t.Name);
			labels.Add(_cfg[EM.Dates]); values.Add(string.Format("{0:dd.MM.yyyy}", t.StartDate));
			labels.Add(_cfg[EM.Solvers]); values.Add(t.IndividualResults.Items.Count.ToString());
		}
		#endregion
		
		#region [R] Public methods (2)

		public override void Write(BinaryWriter bw)
		{
			bw.Write(XDTournamentBase.kVer);

			base.Write(bw);
			this.Tournaments.Write(bw);
			// Type is stored by name and parsed back by name in Read, so renaming an enum member
			// breaks existing data.
			bw.Write(Type.ToString());
		}

		public override void Read(BinaryReader br)
		{
			br.ReadUInt16();

			base.Read(br);
			this.Tournaments = TournamentList.FromBinaryReader(br);
			// Enum.Parse here is case-sensitive and throws on an unknown name.
			Type = (EXDType)Enum.Parse(typeof(EXDType), br.ReadString());
		}
		#endregion
	}
}
