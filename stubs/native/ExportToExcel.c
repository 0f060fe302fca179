/* Stand-in for ELUSBRTExportToExcel.dll, which drew the chart of a data file in the spreadsheet
   program. GenerateChart writes "<file>_chart.csv": time, temperature (in degrees F when asked),
   humidity and dew point, one row per data row of the file. The header is skipped up to the
   first row of 11 comma-separated fields, which names the columns. The program's Windows paths
   are read with '/' for each backslash, as MONO_IOMAP does for the managed code. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

static double ToUnit(const char *celsius, int fahrenheit)
{
    double value = atof(celsius);
    return fahrenheit ? value * 9.0 / 5.0 + 32.0 : value;
}

void GenerateChart(const char *fileName, int fahrenheit)
{
    char line[1024], *fields[11], *p;
    int count, header = 0;
    const char *unit = fahrenheit ? "F" : "C";
    char *chartName = malloc(strlen(fileName) + 11);
    FILE *in, *out;

    if (chartName == NULL)
        return;
    strcpy(chartName, fileName);
    for (p = chartName; *p != '\0'; p++)
        if (*p == '\\') *p = '/';
    in = fopen(chartName, "r");
    if (in == NULL) {
        free(chartName);
        return;
    }
    strcat(chartName, "_chart.csv");
    out = fopen(chartName, "w");
    free(chartName);
    if (out == NULL) {
        fclose(in);
        return;
    }
    fprintf(out, "Time,Temperature(%s),Humidity(%%rh),Dew point(%s)\n", unit, unit);
    while (fgets(line, sizeof line, in) != NULL) {
        line[strcspn(line, "\r\n")] = '\0';
        count = 0;
        for (p = line; count < 11; p++) {
            fields[count++] = p;
            p = strchr(p, ',');
            if (p == NULL) break;
            *p = '\0';
        }
        if (count != 11 || p != NULL)
            continue;
        if (!header) {
            header = 1;
            continue;
        }
        fprintf(out, "%s,%.1f,%s,%.1f\n", fields[1], ToUnit(fields[2], fahrenheit), fields[5],
                ToUnit(fields[8], fahrenheit));
    }
    fclose(out);
    fclose(in);
}
