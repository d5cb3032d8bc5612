/*
 * Renders rating and rank histories as line charts, and shares as a pie chart, each built in
 * memory with the WinForms charting library and saved straight to a JPEG file. The two history
 * methods fit the Y axis with GetValues over both series and label the X axis by months. They draw
 * the first series in blue and an optional second one in red. Nothing is returned or kept; each
 * call builds and saves its own Chart.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms.DataVisualization.Charting;

namespace IXVIRO.Common.Charts
{
  public partial class Charts
  {
    /// <summary>
    /// Pixel size shared by both history charts; pie charts are square at kPieChartWidth.
    /// </summary>
    const int kRatingChartWidth=1200;
    const int kRatingChartHeight=350;

    const int kPieChartWidth=300;

    public static void CreateRatingHistory(int xInterval,string imgPath,string title,string xLabel,string yLabel,List<DateTime> dates,List<float> ratings,
                                           List<DateTime> dates2=null,List<float> ratings2=null)
    {
      // ratings must be non-empty, since Max and Min throw on an empty sequence; the second list
      // widens the range only when dates2 is given.
      float maxY=ratings.Max();
      float minY=ratings.Min();
      if(dates2!=null)
      {
        minY=Math.Min(minY,ratings2.Min());
        maxY=Math.Max(maxY,ratings2.Max());
      }

      float interval,min,max;
      GetValues(minY,maxY,out interval,out min,out max);

      Chart chart=new Chart();
      chart.Titles.Add(title);

      
      ChartArea chartArea=new ChartArea();
      chart.ChartAreas.Add(chartArea);


      Axis axisY=chartArea.AxisY;
      axisY.Title=yLabel;
      axisY.Minimum=min;
      axisY.Maximum=max;
      axisY.Interval=interval;

      Axis axisX=chartArea.AxisX;
      axisX.Title=xLabel;
      // Ticks fall every xInterval months and show the month number and a two-digit year.
      axisX.IntervalType=DateTimeIntervalType.Months;
      axisX.Interval=xInterval;
      axisX.LabelStyle.Format="M.yy";

      Series series=new Series(yLabel)
      {
        BorderWidth=2,
        ChartType=SeriesChartType.Line,
        Color=Color.Blue,
        MarkerStyle=MarkerStyle.Circle,
      };
      chart.Series.Add(series);

      // DataBindXY pairs dates[i] with ratings[i] as one point.
      chart.Series[yLabel].Points.DataBindXY(dates,ratings);

      if(dates2!=null)
      {
        // The suffix keeps the two series names distinct, as series are looked up by name.
        string name2=yLabel+"2";

        Series series2=new Series(name2)
        {
          BorderWidth=2,
          ChartType=SeriesChartType.Line,
          Color=Color.Red,
          MarkerStyle=MarkerStyle.Circle,
        };
        chart.Series.Add(series2);

        chart.Series[name2].Points.DataBindXY(dates2,ratings2);
      }

      chart.Width=kRatingChartWidth;
      chart.Height=kRatingChartHeight;

      // Output is always JPEG, whatever the extension of imgPath.
      chart.SaveImage(imgPath,ChartImageFormat.Jpeg);
    }

    public static void CreateRankHistory(int xInterval,string imgPath,string title,string xLabel,string yLabel,List<DateTime> dates,List<int> ranks,
                                         List<DateTime> dates2=null,List<int> ranks2=null)
    {
      int maxY=ranks.Max();
      int minY=ranks.Min();
      // The range takes in ranks2 only when dates2 is non-null and non-empty.
      if(dates2!=null && dates2.Count>0)
      {
        minY=Math.Min(minY,ranks2.Min());
        maxY=Math.Max(maxY,ranks2.Max());
      }

      int interval,min,max;
      GetValues(minY,maxY,out interval,out min,out max);

      Chart chart=new Chart();
      chart.Titles.Add(title);

      ChartArea chartArea=new ChartArea();
      chart.ChartAreas.Add(chartArea);

      Axis axisY=chartArea.AxisY;
      axisY.Title=yLabel;
      axisY.Minimum=min;
      axisY.Maximum=max;
      axisY.Interval=interval;
      // Reversed so that rank 1, the smallest value, is drawn at the top.
      axisY.IsReversed=true;

      Axis axisX=chartArea.AxisX;
      axisX.Title=xLabel;
      axisX.IntervalType=DateTimeIntervalType.Months;
      axisX.Interval=xInterval;
      axisX.LabelStyle.Format="M.yy";


      Series series=new Series(yLabel)
      {
        BorderWidth=2,
        Color=Color.Blue,
        ChartType=SeriesChartType.Line,
        MarkerStyle=MarkerStyle.Circle,
      };
      chart.Series.Add(series);

      chart.Series[yLabel].Points.DataBindXY(dates,ranks);

      if(dates2!=null)
      {
        string name2=yLabel+"2";

        Series series2=new Series(name2)
        {
          BorderWidth=2,
          ChartType=SeriesChartType.Line,
          Color=Color.Red,
          MarkerStyle=MarkerStyle.Circle,
        };          
        chart.Series.Add(series2);

        chart.Series[name2].Points.DataBindXY(dates2,ranks2);
      }

      chart.Width=kRatingChartWidth;
      chart.Height=kRatingChartHeight;

      chart.SaveImage(imgPath,ChartImageFormat.Jpeg);
    }

    public static void CreatePieChart(string jpgPath,string title,List<string> labels,List<object> values,List<Color> colors=null)
    {
      var chart=new Chart();

      chart.ChartAreas.Add(new ChartArea());
      
      {
        chart.Titles.Add(title);
      }

      chart.Series.Add(new Series("Data"));

      Legend legend=new Legend("Numbers");
      legend.Docking=Docking.Bottom;
      chart.Legends.Add(legend);

      // Each slice is labeled with its share of the total as a percentage with one decimal.
      chart.Series["Data"].Label="#PERCENT{P1}";
      chart.Series["Data"].Font=new Font("Segoe UI",8,FontStyle.Bold);

      chart.Series["Data"].ChartType=SeriesChartType.Pie;
      chart.Series["Data"]["PieLabelStyle"]="Outside";
      chart.Series["Data"]["PieLineColor"]="Black";

      // values, and colors when given, need at least labels.Count entries; each label becomes the
      // legend text of its point.
      for(int num=0;num<labels.Count;num++)
      {
        int id=chart.Series["Data"].Points.AddY(values[num]);
        DataPoint p=chart.Series["Data"].Points[id];
        p.LegendText=labels[num];

        if(colors!=null)
        {
          p.Color=colors[num];
        }
      }

      chart.Width=kPieChartWidth;
      chart.Height=kPieChartWidth;

      chart.SaveImage(jpgPath,ChartImageFormat.Jpeg);
    }
  }
}
