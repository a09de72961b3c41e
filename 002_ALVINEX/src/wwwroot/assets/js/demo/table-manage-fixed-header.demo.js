// Search, paging and a fixed header for the table a view marks with id "data-table-fixed-header".
$(function () {
    if ($('#data-table-fixed-header').length) {
        $('#data-table-fixed-header').DataTable({ lengthMenu: [20, 40, 60], fixedHeader: true, responsive: true });
    }
});
