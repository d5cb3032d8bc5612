/*
 * Wraps one problem record and its technician detail for a data-bound screen, pairing each lookup
 * list with a selected item or edited string. Every setter writes its value straight into
 * ProblemDto or TechnicianDetail and raises PropertyChanged, so the two DTOs always carry the
 * current choices without a separate save step. The constructor turns the Ids and codes stored in
 * the DTOs back into list entries. It then assigns them through the same setters, so the starting
 * values pass through the same write-back path as later edits.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using IXVIRO.Common.Models.DTOs;
using System.Collections.ObjectModel;

namespace IXVIRO.Mobile.Modules.Technician.ViewModels;

public class ProblemViewModel : INotifyPropertyChanged
{
    public ProblemDto ProblemDto { get; }
    public ProblemTechnicianDetailDto TechnicianDetail { get; }
    public bool TechDetailDoesExist { get; set; }


    public ObservableCollection<ProblemStatusPositionDto> Positions { get; }
    public ObservableCollection<ProblemCauseDto> Causes { get; }
    public ObservableCollection<ProblemWorkDto> Works { get; }
    public ObservableCollection<ProblemPartDispositionDto> Dispositions { get; }
    public ObservableCollection<ProblemDamageDto> Damages { get; }


    private ProblemCauseDto _selectedCause;
    public ProblemCauseDto SelectedCause
    {
        get => _selectedCause;
        set
        {
            // Identity comparison, not Id comparison, so a different instance with the same Id
            // still counts as a change and is written through. Assigning null clears CauseId.
            if (!ReferenceEquals(_selectedCause, value))
            {
                _selectedCause = value;
                ProblemDto.CauseId = value?.Id;
                OnPropertyChanged(nameof(SelectedCause));
                // IsDamageCause is computed from SelectedCause, so its change has to be announced
                // here. No other setter raises it.
                OnPropertyChanged(nameof(IsDamageCause));
            }
        }
    }

    private ProblemWorkDto _selectedWork;
    public ProblemWorkDto SelectedWork
    {
        get => _selectedWork;
        set
        {
            if (!ReferenceEquals(_selectedWork, value))
            {
                _selectedWork = value;
                ProblemDto.WorkId = value?.Id;
                OnPropertyChanged(nameof(SelectedWork));
            }
        }
    }

    private ProblemPartDispositionDto _selectedDisposition;
    public ProblemPartDispositionDto SelectedDisposition
    {
        get => _selectedDisposition;
        set
        {
            if (!ReferenceEquals(_selectedDisposition, value))
            {
                _selectedDisposition = value;
                ProblemDto.PartDispositionId = value?.Id;
                OnPropertyChanged(nameof(SelectedDisposition));
            }
        }
    }

    private ProblemStatusPositionDto _selectedPosition;
    public ProblemStatusPositionDto SelectedPosition
    {
        get => _selectedPosition;
        set
        {
            if (!ReferenceEquals(_selectedPosition, value))
            {
                _selectedPosition = value;
                TechnicianDetail.ProblemPositionId = value?.Id;
                OnPropertyChanged(nameof(SelectedPosition));
            }
        }
    }

    private ProblemDamageDto _selectedDamage;
    public ProblemDamageDto SelectedDamage
    {
        get => _selectedDamage;
        set
        {
            if (!ReferenceEquals(_selectedDamage, value))
            {
                _selectedDamage = value;
                // A null selection leaves the existing code in place instead of clearing it,
                // unlike the Id-based setters. For example, if the code is "X" and the damage is
                // set to null, the code stays "X".
                TechnicianDetail.ProblemTechCauseTypeCode = value?.Code ?? TechnicianDetail.ProblemTechCauseTypeCode;
                OnPropertyChanged(nameof(SelectedDamage));
            }
        }
    }

    private string _selectedMake;
    public string SelectedMake
    {
        get => _selectedMake;
        set
        {
            // String inequality compares contents, so assigning an equal string raises nothing and
            // writes nothing.
            if (_selectedMake != value)
            {
                _selectedMake = value;
                TechnicianDetail.Make = _selectedMake;
                OnPropertyChanged(nameof(SelectedMake));
            }
        }
    }

    private string _selectedTreadPattern;
    public string SelectedTreadPattern
    {
        get => _selectedTreadPattern;
        set
        {
            if (_selectedTreadPattern != value)
            {
                _selectedTreadPattern = value;
                TechnicianDetail.TreadPattern = _selectedTreadPattern;
                OnPropertyChanged(nameof(SelectedTreadPattern));
            }
        }
    }

    private string _selectedPly;
    public string SelectedPly
    {
        get => _selectedPly;
        set
        {
            if (_selectedPly != value)
            {
                _selectedPly = value;
                ProblemDto.Ply = _selectedPly;
                OnPropertyChanged(nameof(SelectedPly));
            }
        }
    }

    private string _selectedValve;
    public string SelectedValve
    {
        get => _selectedValve;
        set
        {
            if (_selectedValve != value)
            {
                _selectedValve = value;
                ProblemDto.Valve = _selectedValve;
                OnPropertyChanged(nameof(SelectedValve));
            }
        }
    }
    private string _remainingTreadDepth;
    public string SelectedRemainingTreadDepth
    {
        get => _remainingTreadDepth;
        set
        {
            if (_remainingTreadDepth != value)
            {
                _remainingTreadDepth = value;
                ProblemDto.RemainingTreadDepth = _remainingTreadDepth;
                OnPropertyChanged(nameof(SelectedRemainingTreadDepth));
            }
        }
    }
    /// <summary>
    /// Size and Note keep no backing field and run no change check. They read and write
    /// TechnicianDetail directly and raise PropertyChanged on every assignment.
    /// </summary>
    public string Size
    {
        get => TechnicianDetail.Size;
        set
        {
            TechnicianDetail.Size = value;
            OnPropertyChanged(nameof(Size));
        }
    }

    public string Note
    {
        get => TechnicianDetail.Note;
        set
        {
            TechnicianDetail.Note = value;
            OnPropertyChanged(nameof(Note));
        }
    }

    private string _dotOff;
    public string SelectedDotOff
    {
        get => _dotOff;
        set
        {
            if (_dotOff != value)
            {
                _dotOff = value;
                ProblemDto.DotOff = _dotOff;
                OnPropertyChanged(nameof(SelectedDotOff));
            }
        }
    }

    private string _dotOn;
    public string SelectedDotOn
    {
        get => _dotOn;
        set
        {
            if (_dotOn != value)
            {
                _dotOn = value;
                ProblemDto.DotOn = _dotOn;
                OnPropertyChanged(nameof(SelectedDotOn));
            }
        }
    }

    /// <summary>
    /// Matching ignores case, so a cause named "Damage" gives true. A null cause or a null name
    /// gives false.
    /// </summary>
    public bool IsDamageCause => SelectedCause?.Name?.Equals("DAMAGE", StringComparison.OrdinalIgnoreCase) ?? false;
    public string ProblemTypeName => ProblemDto.ProblemTypeName ?? "";
    public string StatusCode => ProblemDto.StatusCode ?? "";
    public int Index { get; }
    public int Count { get; set; }
    /// <summary>
    /// Index and Count are inserted as given, so Index 2 and Count 5 give "Problem 2 of 5". Setting
    /// Count raises no notification for this label.
    /// </summary>
    public string ProblemLabel => $"Problem {Index} of {Count}";
    /// <summary>
    /// PositionName, PositionCode and HeaderText are computed on read. The SelectedPosition setter
    /// announces only SelectedPosition, so bindings to these three are not told when the position
    /// changes.
    /// </summary>
    public string PositionName => SelectedPosition?.Name;
    public string PositionCode => SelectedPosition?.Code;
    /// <summary>
    /// With no position selected, the null code joins as empty text, giving for example "Flat
    /// Position ".
    /// </summary>
    public string HeaderText => ProblemTypeName + " Position " + SelectedPosition?.Code;

    public ProblemViewModel(bool _techDetailDoesExist, ProblemDto problem, ProblemTechnicianDetailDto techDetail,
     ObservableCollection<ProblemCauseDto> causes, ObservableCollection<ProblemWorkDto> works,
     ObservableCollection<ProblemPartDispositionDto> dispositions, ObservableCollection<ProblemDamageDto> damages,
     ObservableCollection<ProblemStatusPositionDto> positions, int index, int count)
    {
        TechDetailDoesExist = _techDetailDoesExist;
        ProblemDto = problem;
        TechnicianDetail = techDetail;
        Causes = causes;
        Works = works;
        Dispositions = dispositions;
        Damages = damages;
        Positions = positions;
        Index = index;
        Count = count;

        // set selected values
        var selPosProblem = Positions?.FirstOrDefault(p => ProblemDto.PositionId is Guid id && p.Id == id);
        var selPosTech = Positions?.FirstOrDefault(p => TechnicianDetail.ProblemPositionId is Guid gid && p.Id == gid);
        var selCause = Causes?.FirstOrDefault(c => ProblemDto.CauseId is Guid cid && c.Id == cid);
        // Damage is matched by Code rather than Id, so a null code in the detail matches the first
        // damage whose Code is also null.
        var selDamage = Damages?.FirstOrDefault(d => d.Code == TechnicianDetail.ProblemTechCauseTypeCode);
        var selDispo = Dispositions?.FirstOrDefault(d => ProblemDto.PartDispositionId is Guid did && d.Id == did);

        // The backing fields start as null, so a null lookup result fails the reference check and
        // the setter is skipped. An Id that matches no list entry is therefore left untouched in
        // the DTO instead of being cleared.
        SelectedCause = selCause;
        SelectedDamage = selDamage;
        SelectedDisposition = selDispo;

        // prefer tech position; fallback to problem position
        SelectedPosition = selPosTech ?? selPosProblem;

        var selWork = Works?.FirstOrDefault(w => ProblemDto.WorkId is Guid wid && w.Id == wid);
        SelectedWork = selWork;

        // Each string setter writes its value back into ProblemDto. When the stored value is null
        // it equals the null backing field, so no write or notification happens.
        SelectedDotOff = ProblemDto.DotOff;
        SelectedDotOn = ProblemDto.DotOn;
        SelectedPly = ProblemDto.Ply;
        SelectedRemainingTreadDepth = ProblemDto.RemainingTreadDepth;
        SelectedValve = ProblemDto.Valve;
        // When the detail's Make is null, ProblemDto.Make is used. The setter then stores it into
        // TechnicianDetail.Make, so the detail holds the fallback value from then on. Size and
        // TreadPattern behave the same way.
        SelectedMake = TechnicianDetail?.Make ?? ProblemDto.Make; // tech-detail wins
        Size = TechnicianDetail?.Size ?? ProblemDto.Size;
        SelectedTreadPattern = TechnicianDetail?.TreadPattern ?? ProblemDto.TreadPattern;
    }


    // ---------- INotifyPropertyChanged ----------
    public event PropertyChangedEventHandler PropertyChanged;
    /// <summary>
    /// CallerMemberName fills in the caller's name only when no argument is passed. Every caller in
    /// this class passes a nameof value explicitly.
    /// </summary>
    protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
}
